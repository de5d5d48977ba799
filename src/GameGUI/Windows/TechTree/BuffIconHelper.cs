using Platform;
using UnityEngine;

namespace GameGUI.Windows.TechTree
{
	/// <summary>
	/// Icons of ship buffs, by buff id, from the "buffs" sprite folder.
	/// </summary>
	public static class BuffIconHelper
	{
		private const string BuffsFolder = "buffs";

		public static Sprite getSprite(string buffId)
		{
			return TheGame.ioc.getClass<IResourceManager>().getResourcedSprite(BuffsFolder, buffId);
		}
	}
}
