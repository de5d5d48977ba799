/*
 * Pre-battle tactics dialog. Awake hides the faction panel template and routes the battle and
 * auto-battle pay buttons to onBattle and onAutoBattle once their click check succeeds. addFaction
 * clones one panel per faction, and setPrices sets the costs and the auto-battle state. lockMe
 * covers the battle button with a lockable overlay whose click shows a tooltip.
 */
using System;
using Data.Battle;
using Data.GameObjects;
using Game.Auxiliary;
using UnityEngine;

namespace GameGUI.Windows
{
	/// <summary>
	/// Tactics of the team, one panel a faction, with the battle and auto-battle buttons.
	/// </summary>
	public class TacticWindow : GUIDialog, ILockableView
	{
		[SerializeField] private Transform _factions;
		[SerializeField] private FactionTacticElement _factionPrefab;
		[SerializeField] private PayElement _battleButton;
		[SerializeField] private PayElement _autoBattleButton;
		[SerializeField] private GameObject _autoBattleLocked;

		public event Action onBattle;
		public event Action onAutoBattle;

		public LockableContainer locker { get; private set; }

		protected override void Awake()
		{
			base.Awake();
			_factionPrefab.gameObject.SetActive(false);
			_battleButton.onClickedCheckSuccess = () => onBattle?.Invoke();
			_autoBattleButton.onClickedCheckSuccess = () => onAutoBattle?.Invoke();
		}

		public void addFaction(GOHeroFaction faction, GOHero[] heroes, BattleTacticExtension tactic)
		{
			var element = Instantiate(_factionPrefab, _factions);
			element.gameObject.SetActive(true);
			element.init(faction, faction.factionColor(), heroes, tactic);
		}

		public void setPrices(RecompenseHelper battlePrice, RecompenseHelper autobattlePrice, bool isAutobattleActive, bool isAutobattleEnabled)
		{
			_battleButton.required = battlePrice;
			_autoBattleButton.required = autobattlePrice;
			// Auto-battle appears as a button when it is enabled and active, as the locked marker
			// when it is enabled but inactive, and not at all when it is disabled.
			_autoBattleButton.gameObject.SetActive(isAutobattleEnabled && isAutobattleActive);
			_autoBattleLocked.SetActive(isAutobattleEnabled && !isAutobattleActive);
		}

		public void lockMe(string lockedText, LockReason reason)
		{
			// The container is created on the first lock and reused on later locks.
			locker = locker ?? new LockableContainer();
			locker.init(null, _battleButton.gameObject);
			locker.lockMe(this, _battleButton.transform.parent, lockedText, null, reason);
			locker.onButtonClicked(() => { Tooltip.show(Data.LocPath.Locked.ToTooltip(lockedText), locker.lockButton); });
		}

		public void unlockMe()
		{
			locker.unlockNotNull();
		}
	}
}
