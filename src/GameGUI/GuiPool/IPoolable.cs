/*
 * Declares the two callbacks a pooled object gets on spawn and on unspawn.
 */
namespace GameGUI.GuiPool
{
	public interface IPoolable
	{
		void OnSpawn();
		void OnUnspawn();
	}
}
