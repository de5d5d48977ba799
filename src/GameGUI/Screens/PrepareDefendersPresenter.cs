using Data.GameObjects;
using GameGUI.ListView;
using GameGUI.Windows;

namespace GameGUI.Screens
{
	/// <summary>
	/// Team change of the defenders in the team preparation window: swaps and removals edit the
	/// model's copy of the team, which is sent only when the player confirms.
	/// </summary>
	public class PrepareDefendersPresenter
	{
		private readonly IGUIManager _guiManager;
		private readonly IDefendersScreenModel _model;
		private IBattlePrepareView _view;

		public PrepareDefendersPresenter(IGUIManager guiManager, IDefendersScreenModel model)
		{
			_guiManager = guiManager;
			_model = model;
		}

		public void init()
		{
			_model.prepareChanges();
			_view = _guiManager.loadWindow<BattlePrepareWindow>();
			_view.onHeroesSwap += (clicked, dragging) => { _model.swapHero(clicked, dragging); refreshPrice(); };
			_view.onHeroRemove += id => { _model.removeHero(id); refreshPrice(); };
			_view.onAttack += save;
			_view.onClosing += _ => _model.disposeChanges();
			_view.tacticsButtonVisibility = false;
			_view.hideAutoButton();
			_view.setModels(_model.newTeamList, _model.availableHeroesModel, new ItemsListViewModel<GOHero>());
			refreshPrice();
			_view.show();
		}

		private void refreshPrice()
		{
			bool isChanged;
			_view.battlePrice = _model.getChangePrice(out isChanged);
			_view.battleButtonVisibility = isChanged;
		}

		private void save()
		{
			_model.defendersChangeTeam(_model.newTeamList.current.ConvertAll(hero => hero.id));
			_view.close(true);
		}
	}
}
