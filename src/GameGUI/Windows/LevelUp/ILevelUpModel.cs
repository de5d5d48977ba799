/*
 * Maps a level to the list of items it unlocks.
 */
using System.Collections.Generic;
using Game;
namespace GameGUI.Windows.LevelUp
{
	public interface ILevelUpModel
	{
		List<UnlockItemInfo> unlockNames(int level);
	}
}
