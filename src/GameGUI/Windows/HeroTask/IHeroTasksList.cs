/*
 * Hero task list: prepare and claim events per item, full replace and single remove.
 */
using System;
using System.Collections.Generic;
using Game.Auxiliary;
namespace GameGUI.Windows.HeroTask
{
	public interface IHeroTasksList : IGUIView
	{
		event Action<HeroTaskItem> onPrepare;
		event Action<HeroTaskItem> onClaim;
		void replace(List<HeroTaskWrapper> data);
		void remove(HeroTaskWrapper data);
	}
}
