/*
 * Describes one battle step: the heroes involved, with their roles and damage, plus flags for
 * crit, rage and quick-time result. Derived properties read the Heroes array on demand to find
 * whose turn it was, whether anyone died or took damage, and whether the step is special. The turn
 * side and the default action type are worked out once and cached. getCutsceneType picks a
 * cutscene category from these values in a fixed order of precedence.
 */
using System;
using Data.GameObjects;
using Game.Battle;

namespace Data.Battle
{
	public class BattleStep
	{
		public const string AttackName = "attack";
		public const string FreeAttackName = "free_attack";

		public BattleStepHero[] Heroes = new BattleStepHero[0];

		public GOHeroAbility PassiveAbility;
		
		public bool IsRageChange;

		public bool? isQTEWin;

		public string SpecialName = string.Empty;

		public bool IsCrit;
		
		private HeroSide? _turnSide;
		private SequenceType _actionType = SequenceType.None;
		/// <summary>
		/// An attacker's own side wins. Failing that, a defender's or a dead hero's side is
		/// flipped, so a player defender means an enemy turn. The result is cached. With no hero in
		/// any of the three roles, reading Value throws InvalidOperationException.
		/// </summary>
		public HeroSide turnSide {
			get{
				if (!_turnSide.HasValue) {
					BattleStepHero attacker = Array.Find(Heroes, hero => hero.Role == HeroRole.Attacker);
					BattleStepHero defender = Array.Find(Heroes, hero => hero.Role == HeroRole.Defender);
					BattleStepHero dead = Array.Find(Heroes, hero => hero.Role == HeroRole.Dead);

					if (attacker != null) {
						_turnSide = attacker.Side;
					} else if (defender != null) {
						_turnSide = defender.Side == HeroSide.Player ? HeroSide.Enemy : HeroSide.Player;
					} else if (dead != null) {
						_turnSide = dead.Side == HeroSide.Player ? HeroSide.Enemy : HeroSide.Player;
					}
				}

				return _turnSide.Value;
			}
		}

        public bool isDeathType {
            get {
                for (int j = 0; j < Heroes.Length; j++) {
                    if (Heroes[j].IsDead)
                        return true;
                }
                return false;
            }
        }

        /// <summary>
        /// The default empty SpecialName counts as special, since it is neither "attack" nor
        /// contains "free_attack".
        /// </summary>
        public bool isSpecial {
            get {
                return SpecialName != AttackName && !SpecialName.Contains(FreeAttackName);
            }
        }

        public bool isStepWithDamage {
            get {
                var isStepWithDamage = false;
                for (var i = 0; i < Heroes.Length; i++) {
                    if (Heroes[i].Damage != null && Heroes[i].Damage.fullDamage > 0) {
                        isStepWithDamage = true;
                        break;
                    }
                }
                return isStepWithDamage;
            }
        }

        public SequenceType ActionType {
            get {
                // None marks "not computed", so setting ActionType to None makes the next read
                // derive it again.
                if (_actionType == SequenceType.None) {
                    _actionType = getActionTypeByDefault();
                }
                return _actionType;
            }
            set {
                _actionType = value;
            }
        }
		
		/// <summary>
		/// With no attacker the side defaults to Player. "attack" becomes AttackPlayer or
		/// AttackEnemy by side. Any other name becomes SpecialDefend on the enemy side and Special
		/// otherwise.
		/// </summary>
		private SequenceType getActionTypeByDefault() {
			SequenceType actionType = SequenceType.Special;
			BattleStepHero attacker = Array.Find(Heroes, hero => hero.Role == HeroRole.Attacker);
			HeroSide side = Data.GameObjects.HeroSide.Player;
			if( attacker != null ) {
				side = attacker.Side;
			}
			
			if (SpecialName == AttackName) {
				actionType = side == Data.GameObjects.HeroSide.Player ? SequenceType.AttackPlayer : SequenceType.AttackEnemy;
			} else if( side == Data.GameObjects.HeroSide.Enemy ){
				actionType = SequenceType.SpecialDefend;
			}
			return actionType;
		}

		/// <summary>
		/// Order matters: special beats crit, then an exact "free_attack" name, then the quick-time
		/// result, then plain Attack.
		/// </summary>
		public  CutsceneObjectType getCutsceneType(bool? qteValue = null)
		{
			if(isSpecial)
				return CutsceneObjectType.Special;
			
			if(IsCrit)
				return CutsceneObjectType.Crit;
			
			if(SpecialName == FreeAttackName)
				return CutsceneObjectType.Freeattack;
			
			if(qteValue != null)
				return (qteValue.Value)? CutsceneObjectType.QTESuccess : CutsceneObjectType.QTEFail;

			return CutsceneObjectType.Attack;
		}
	}
}
