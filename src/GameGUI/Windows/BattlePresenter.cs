/*
 * Shows the pre-battle window and reports whether the player chose to fight. init loads and fills
 * the window. When the window closes, onNext fires if the fight button was pressed; otherwise the
 * zoomed-stop interaction event runs immediately. The PvP ship overload also shows a captain
 * profile for the ship's owner.
 */
using System;

using Core;

using Data;
using Data.GameObjects;

using Game;
using Game.Battle;
using Game.Auxiliary;
using Game.Quest;
using GameGUI.Other;

namespace GameGUI.Windows
{
	public class BattlePresenter : IGUIMediatorState
	{
		private readonly IEventDispatcher _eventDispatcher;
		private readonly ISceneObjects _sceneObjects;
		private readonly ILocalization _localization;
		private readonly IGUIManager _guiManager;

		private IBattleView _view;
		private bool _isAttacking;

		public event Action onNext;

		public BattlePresenter (IEventDispatcher eventDispatcher, ISceneObjects sceneObjects, ILocalization localization, IGUIManager guiManager)
		{
			_eventDispatcher = eventDispatcher;
			_sceneObjects = sceneObjects;
			_localization = localization;
			_guiManager = guiManager;
		}

		public void init(PvPShipWrapper ship, GOHero[] enemies)
		{
			// The ship's template supplies the battle id, enemies' rewards and price; the captain
			// is set after the shared init, which hides it by default.
			init (BattleType.PvPShip, ship.template.ident, enemies, ship.template.battle_rewards, ship.template.battle_price);

			_view.setCaptainVisible (true);
			_view.setCaptain ((long)ship.shipData.user_id);
		}

		public void init(BattleType type, string battleId, GOHero[] enemies, RecompenseHelper rewards, RecompenseHelper price)
		{
			_view = _guiManager.loadWindow<BattleWindow> ();
			_view.onAttack += onAttack;
			_view.onClosed += _ => onClosing(type);

			_view.battleType (type.ToString (), battleId);
			// Boss battles get a different title colour from every other battle type.
			_view.titleColor = type == BattleType.Boss ? GUIUtils.hexToColor ("60418AFF") : GUIUtils.hexToColor ("930F13FF");

			// The fight button is offered only when there is at least one enemy.
			_view.fightButtonActive = enemies != null && enemies.Length > 0;

			_view.setCaptainVisible (false);
			_view.setEnemies (enemies);
			_view.setRewards (rewards, null);

			// The battle type is appended in parentheses to the window's GameObject name.
			_view.GetComponent<UnityEngine.Transform> ().name += string.Format (" ({0})", type);
			_view.show ();
		}

		public void setCaptain(long userId)
		{
			_view.setCaptain (userId);
		}
		public void setCaptain(long userId, string avatarImage, string name, ProfileStatus status, long last_online, bool locked)
		{
			_view.setCaptain (userId, GUIConstant.getAvatar(avatarImage), name, status, last_online, locked);
		}

		private void onAttack()
		{
			// Set before closing, because onClosing reads it to tell a fight from a plain
			// dismissal.
			_isAttacking = true;
			_view.close ();
		}

		private void onClosing(BattleType type)
		{
			// If the window closed for a fight but nothing subscribes to onNext, the zoomed-stop
			// event runs as for a dismissal.
			if (_isAttacking && onNext != null) {
				onNext ();
			} else {
				_eventDispatcher.executeEventImmediately ("interact_with_zoomed_stop");	
			}
		}
	}
}
