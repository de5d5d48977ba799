/*
 * Declares the hero task preparation dialog: add hero, remove hero and attack events, the current
 * tab, the task wrapper, an update call, and three list models set together.
 */
using System;
using Data.GameObjects;
using GameGUI.ListView;
namespace GameGUI.Windows.HeroTask
{
	public interface IHeroTaskPrepare : IGUIDialog, ILockableView, IGUIView
	{
		event Action<string> onHeroAdd;
		event Action<string> onHeroRemove;
		event Action onAttack;
		BattlePrepareWindow.Tabs currentTab { get; set; }
		HeroTaskWrapper wrapper { get; }
		void update(HeroTaskWrapper data);
		void setModels(ItemsListViewModel<HeroRequirement> requirementViewModel, ItemsListViewEventModel<PlayerHero> team, ItemsListViewEventModel<PlayerHero> inventory);
	}
}
