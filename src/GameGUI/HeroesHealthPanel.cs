/*
 * Keeps a row of hero portraits for a battle screen and tracks each one's hero id, side,
 * turn-order slot and display flags in a PortraitMeta. Callers create portraits with addPortrait.
 * They apply a new turn order by calling startArrangePortraits, then changePortraitPosition once
 * per hero id in order, then endArrangePortraits. updatePortraitsPositions or animateNewTurn then
 * lays the row out by slot, and each move starts one frame later through a coroutine. updateHealth
 * shows damage or heal labels and flags the portrait, and sortDamage later stacks the labels of
 * neighbouring flagged portraits and clears the flags. Portraits that raise onAnimateDestroy leave
 * the list and wait in a trash list until clearPortraits or shutdown destroys them.
 */
using System.Collections;
using System.Collections.Generic;
using System;

using UnityEngine;
using Game;
using Data.GameObjects;
using Data.Battle;
using Platform;
using Common;

namespace GameGUI
{
	[ExecuteInEditMode]
	public class HeroesHealthPanel : MonoBehaviour
	{
		/// <summary>
		/// Delay handed to destroyPortrait for portraits that drop out of the turn order.
		/// </summary>
		private const float HeroesChangedOrderTime = 0.5f;
		private const int MinPortraitsCount = 6;
		private const string DestroyPortraitParticlePath = "Effects/GUI/HeroPortrait_Explosion";
		/// <summary>
		/// Resources path format; the hero ability name fills the placeholder to pick the special
		/// icon sprite.
		/// </summary>
		private const string SpecialIconsPath = "GUI/Sprites/SpecialIcons/icon_{0}";
		
		//configure
		public TextAnchor textAnchor;
		public Vector2 damageAnchor;
		public float damageOffset;

		public bool isInitiativePanel;
		
		//graphic elements
		public Transform[] portraitPositions;

		//data
		private IParticlePlayer _particlePlayer;
		
		/// <summary>
		/// Next slot to hand out during an arrange pass; startArrangePortraits resets it to 0 and
		/// changePortraitPosition advances it once per portrait placed.
		/// </summary>
		private int _portraitPosition;
		
		private IResourceManager _resourceManager;
		
		private RectTransform _rectTransform;
		
		/// <summary>
		/// Lazily fetches and caches the RectTransform on first access.
		/// </summary>
		private RectTransform rectTransform
		{
			get
			{
				if (_rectTransform == null)
				{
					_rectTransform = GetComponent<RectTransform>();
				}
				return _rectTransform;
			}
		}
		
		private List<PortraitMeta> _portraits = new List<PortraitMeta>();
		/// <summary>
		/// Portraits already taken out of _portraits but not yet destroyed; clearPortraits destroys
		/// them together with the live ones.
		/// </summary>
		private List<GameObject> _trashPortraits = new List<GameObject>();

		public float portraitsSpace = 10.0f;

		/// <summary>
		/// Per-portrait bookkeeping; several entries may share a heroId, and lookups by id return
		/// the first match.
		/// </summary>
		private class PortraitMeta
		{
			public int heroId;
			public HeroSide side;
			public BattlePortrait portrait;
			public RectTransform portraitRect;
			
			/// <summary>
			/// Slot held before the last assignment to position; changePosition reads it to detect
			/// a portrait leaving the front slot.
			/// </summary>
			public int prevPosition
			{
				get;
				private set;
			}

			private int _position;
			/// <summary>
			/// Every assignment first copies the old value into prevPosition, even when the value
			/// is unchanged.
			/// </summary>
			public int position
			{
				get { return _position; }
				set
				{
					prevPosition = _position;
					_position = value;
				}
			}

			public bool isArrange;
			public bool isSpecial;
			public bool isSpecialActive;
			/// <summary>
			/// Set once the leave-front-slot teleport has played, so later layouts translate
			/// instead; cleared whenever changePortraitPosition moves the portrait to another slot.
			/// </summary>
			public bool isTeleported;

			/// <summary>
			/// Raised by updateHealth and consumed and cleared by sortDamage.
			/// </summary>
			public bool showDamage;
		}

		public void init(IParticlePlayer particlePlayer, IResourceManager resourceManager)
		{
			_particlePlayer = particlePlayer; _resourceManager = resourceManager;
		}

		public void shutdown()
		{
			clearPortraits();
		}
		
		/// <summary>
		/// If a portrait for this hero already exists, the new one copies its health value instead
		/// of drawing heroCurrentHealth; the old portrait stays in the list.
		/// </summary>
		public BattlePortrait addPortrait(int heroId, string heroName, float heroMaxHealth, float heroCurrentHealth, HeroSide side, string heroAbility, string appendId = "")
		{
			BattlePortrait changedPortrait = getPortraitById(heroId);
			
            GameObject portraitGO = UnityEngine.Object.Instantiate(_resourceManager.getResource<GameObject>("BattlePortraits/BattlePortrait"));
            BattlePortrait portrait = portraitGO.GetComponent<BattlePortrait>();
            portrait.transform.SetParent(transform);
			portrait.name = string.Format("BattlePortrait-{0}id_{1}", isInitiativePanel ? "initiative-" : string.Empty, appendId);
			portrait.imageName = heroName;
			portrait.setMaxHealth(heroMaxHealth);
			portrait.setHeroId(heroId);

			if(changedPortrait != null)
			{
				portrait.setHealthValue(changedPortrait.getHealthValue());
			}
			else
			{
				// A duration of 0 sets the bar at once instead of animating it.
				portrait.updateHealthBar(heroCurrentHealth, 0.0f);
			}
			
			portrait.setSide(side == HeroSide.Player);
			
			portrait.changeBuffsCount(0);
			portrait.changeDebuffsCount(0);
			portrait.changeSpecialIconVisible(false);

			// The special icon is set only when the ability name is non-empty and a sprite exists
			// at the formatted path; otherwise the portrait keeps its current icon, which is
			// hidden at this point anyway.
			if(!string.IsNullOrEmpty(heroAbility))
			{
				Sprite sprite = Resources.Load<Sprite>(string.Format(SpecialIconsPath, heroAbility));
				
				if(sprite != null)
				{
					portrait.setSpecialIcon(sprite);
				}
			}
			
			addPortrait(heroId, side, portrait);
			
			return portrait;
		}

		/// <summary>
		/// Registers an existing portrait and places it. On the initiative panel only its world x
		/// is zeroed. Otherwise it is parented to the first empty slot in portraitPositions, and if
		/// every slot is occupied it stays under this panel.
		/// </summary>
		public void addPortrait(int heroId, HeroSide side, BattlePortrait portrait)
		{
			PortraitMeta portraitMeta = new PortraitMeta();
			
			portraitMeta.portrait = portrait;
			portraitMeta.portraitRect = portrait.GetComponent<RectTransform>();

			portraitMeta.heroId = heroId;
			portraitMeta.side = side;
			// A new entry starts with _position 0, so this assignment leaves prevPosition 0 and
			// position -1 until the first arrange pass.
			portraitMeta.position = -1;

			portrait.onAnimateDestroy += portraitDestroyAnim;

			_portraits.Add(portraitMeta);

			if (isInitiativePanel)
			{
				Vector3 pos = portrait.transform.position;
				pos.x = 0.0f;
				portrait.transform.position = pos;
			}
			else
			{
				for(int i = 0; i < portraitPositions.Length; i++)
				{
					if(portraitPositions[i].childCount == 0)
					{
						portrait.transform.SetParent(portraitPositions[i]);
						portrait.transform.localPosition = Vector3.zero;
						break;
					}
				}
			}
		}

		/// <summary>
		/// Opens an arrange pass: clears every isArrange flag so endArrangePortraits can find the
		/// portraits that were not placed.
		/// </summary>
		public void startArrangePortraits()
		{
			_portraitPosition = 0;
			
			for(int i = 0; i < _portraits.Count; i++)
			{
				_portraits[i].isArrange = false;
			}
		}

		/// <summary>
		/// Gives every live entry with this hero id the next consecutive slots; destroyed portraits
		/// are skipped and take no slot. Example: after ids 4 then 7, hero 4 has slot 0 and hero 7
		/// slot 1.
		/// </summary>
		public void changePortraitPosition(int heroId)
		{
			List<PortraitMeta> currPortraits = _portraits.FindAll(delegate (PortraitMeta portrait)
			{
				return portrait.heroId == heroId;
			});

			for (int i = 0; i < currPortraits.Count; i++)
			{
				if (currPortraits[i].portrait.isDestroyed)
				{
					continue;
				}
				
				// The slot is written only when it changes, so prevPosition keeps its earlier
				// value for a portrait that stays put.
				if (currPortraits[i].position != _portraitPosition)
				{
					currPortraits[i].position = _portraitPosition;
					currPortraits[i].isTeleported = false;
					
				}
				
				currPortraits[i].isArrange = true;
				_portraitPosition++;
			}
		}

		/// <summary>
		/// Walks backwards and starts destroyPortrait for each entry that was not placed in the
		/// current pass.
		/// </summary>
		public void endArrangePortraits()
		{
			for(int i = _portraits.Count - 1; i >= 0 ; --i)
			{
				if(!_portraits[i].isArrange)
				{
					StartCoroutine(destroyPortrait(_portraits[i], HeroesChangedOrderTime));
				}
			}	
		}

		/// <summary>
		/// Lays out live portraits left to right by ascending slot; unarranged entries at -1 come
		/// first. Each x is the centre: with width 100, indent 5 and space 10, the first sits at 0
		/// and the next at 0 + 50 + 10 + 5 + 50 + 5 = 120.
		/// </summary>
		public void updatePortraitsPositions()
		{
			
			List<PortraitMeta> ordered  = new List<PortraitMeta>(_portraits);
			ordered.Sort((p1, p2) => p1.position.CompareTo(p2.position));

			float xPos = 0.0f;
			bool isPrevPortraitDestroyed = false;
			for (int i = 0; i < ordered.Count; i++)
			{
				if (ordered[i].portrait.isDestroyed)
				{
					continue;
				}

				var halfWidth = ordered[i].portrait.getPortraitWidth / 2.0f;

				if (i > 0)
				{
					// The first entry in sorted order adds no leading half width, and the indent
					// is left out when the previous entry's flag is set.
					xPos += halfWidth + (isPrevPortraitDestroyed ? 0 : ordered[i].portrait.getIndent);
				}

				StartCoroutine(changePosition(ordered[i], xPos));
				
				// Reverses the sibling order so portraits with lower slots are drawn last and
				// appear on top.
				ordered[i].portrait.transform.SetSiblingIndex(ordered.Count - (i + 1));
				xPos += halfWidth + portraitsSpace + ordered[i].portrait.getIndent;

				isPrevPortraitDestroyed = ordered[i].portrait.isPortraitActive;
            }
		}
		
		/// <summary>
		/// The slot-0 portrait is treated as the attacker, portraits whose ids are in defendersId
		/// as defenders, and the rest are reset. Only the slot-0 portrait is scaled up, and the row
		/// is then laid out again.
		/// </summary>
		public void animateNewTurn(int attackersId, int[] defendersId)
		{
			for(int i = 0; i < _portraits.Count; i++)
			{
				PortraitMeta pt = _portraits[i];
				
				if(pt.position == 0)
				{
					animateAttacker(_portraits[i].portrait);
				}
				else if(Array.IndexOf(defendersId, pt.heroId) > -1)
				{
					animateDefender(_portraits[i].portrait);
				}
				else
				{
					stopAnimateDefenders(_portraits[i].portrait, pt.isSpecialActive);
				}

				_portraits[i].portrait.isPortraitActive = pt.isSpecialActive;
				_portraits[i].portrait.animateScale(pt.position == 0);
			}
			updatePortraitsPositions();
					
		}
		
		public void animateAttacker(BattlePortrait portrait)
		{
			portrait.toggleActive(false);
			portrait.saturate();
		}
		
		public void animateDefender(BattlePortrait portrait)
		{
			portrait.toggleActive(true);
			portrait.saturate();
		}
		
		public void stopAnimateDefenders(BattlePortrait portrait, bool isSpecialActive)
		{
			portrait.toggleActive(false);
			portrait.toggleActiveSelector(false);

			if (!isSpecialActive)
			{
				portrait.desaturate();
			}
		}
		
		/// <summary>
		/// Waits one frame before starting the animation. A portrait that moved from slot 0 to a
		/// later slot teleports once, and every other move translates.
		/// </summary>
		private IEnumerator changePosition(PortraitMeta portrait, float xPos)
		{
			yield return null;
			
			if (portrait != null && portrait.portrait != null)
			{
				if (portrait.prevPosition == 0 && portrait.position > 0 && !portrait.isTeleported)
				{
					portrait.isTeleported = true;
					portrait.portrait.animateTeleport(xPos, 0);
				}
				else
				{
					portrait.portrait.animateTranslate(xPos, 0);
				}
			}
		}

		/// <summary>
		/// Only the first entry with this id is updated. The call returns without effect when both
		/// fullDamage and heal are zero.
		/// </summary>
		public void updateHealth(int id, float newValue, Damage damage, bool isDeath, float heal = 0)
		{
			if ((damage.fullDamage == 0) && heal == 0)
			{
				return;
			}
			
			PortraitMeta portrait = _portraits.Find(delegate (PortraitMeta meta)
			{
				return meta.heroId == id;
			});
			
			if(portrait != null)
			{
				portrait.portrait.updateHealthBar(newValue, 0.55f);
				
			    if (isDeath)
			    {
			        portrait.portrait.death(false);
			    }
				
				// The shown damage is the rounded sum of four damage types, multiplied by critMod
				// on a crit; for example, 50 Base plus 10 Mod shows 60.
				int value = Utils.roundFloat(damage.getDamageByTypes(DamageType.Base) + 
			                             damage.getDamageByTypes(DamageType.Mod) +
										 damage.getDamageByTypes(DamageType.Hate) +
										 damage.getDamageByTypes(DamageType.QTE));
				
				int specialValue = 0;
				if(damage.isCrit)
				{
					value = Utils.roundFloat((float)value * damage.critMod);
					specialValue = Utils.roundFloat((float)specialValue * damage.critMod);
				}
				
				// A heal is shown net of the damage taken in the same call. A heal of 30 with 10
				// damage shows a heal of 20, while a heal of 5 with 10 damage goes to -5 and the
				// damage value is shown instead.
				if (heal != 0)
				{
					heal -= damage.fullDamage;
				}
				
				portrait.portrait.damageText.showDamage((heal > float.Epsilon) ? Mathf.CeilToInt(heal) : value, specialValue, damage.isCrit, heal > float.Epsilon, portrait.portrait.currentTextOffset);

				// Only positive damage shakes the portrait; a pure heal does not.
				if (damage.fullDamage > 0)
				{
					portrait.portrait.shake(damage.isCrit);
				}

				portrait.showDamage = true;
			}
		}

		/// <summary>
		/// Call after a batch of updateHealth calls. In slot order, each damaged portrait that
		/// follows another damaged one is raised by one more damageOffset, and an undamaged
		/// portrait resets the stack. Slots 0, 1, 2 damaged, 3 clean and 4 damaged give offsets 0,
		/// d, 2d, and 0 for slot 4.
		/// </summary>
		public void sortDamage()
		{
			bool prevState = false;

			float stackingOffset = 0;

			List<PortraitMeta> ordered = new List<PortraitMeta>(_portraits);
			ordered.Sort((p1, p2) => p1.position.CompareTo(p2.position));

			for (int i=0; i < ordered.Count; ++i)
			{
				PortraitMeta portrait = ordered[i];

				if (portrait.showDamage)
				{
					if(prevState)
					{
						stackingOffset += damageOffset;
					}

					// The offset is added to the label group's current anchored position rather
					// than to a fixed base.
					Vector2 pos = portrait.portrait.damageGroup.anchoredPosition;

					portrait.portrait.damageGroup.anchoredPosition = new Vector2(pos.x, pos.y + stackingOffset);
				}
				else
				{
					stackingOffset = 0;
				}

				prevState = portrait.showDamage;
				portrait.showDamage = false;
			}
		}

		public void changePortraitBuff(int id, int positiveCount, int negativeCount)
		{
			PortraitMeta portrait = _portraits.Find(delegate (PortraitMeta meta)
			{
				return meta.heroId == id;
			});
			
			if(portrait != null)
			{
				portrait.portrait.changeBuffsCount(positiveCount);
				portrait.portrait.changeDebuffsCount(negativeCount);
			}
		}
		
		/// <summary>
		/// The special icon stays visible while the portrait is marked special, even when the
		/// active state is turned off.
		/// </summary>
		public void toggleSpecialActive(int id, bool isVisible)
		{
			
			PortraitMeta portrait = _portraits.Find(delegate (PortraitMeta meta)
			{
				return meta.heroId == id;
			});
			
			if(portrait != null)
			{
				portrait.isSpecialActive = isVisible;
				portrait.portrait.changeSpecialIconVisible(isVisible || portrait.isSpecial);
				portrait.portrait.isPortraitActive = isVisible;
			}
		}
		
		/// <summary>
		/// Acts only when the flag actually changes, so repeated calls with the same value do
		/// nothing.
		/// </summary>
		public void setPortraitSpecial(int portriatId, bool isSpecial)
		{
			PortraitMeta portrait = _portraits.Find(delegate (PortraitMeta meta)
			{
				return meta.heroId == portriatId;
			});

			if(portrait != null)
			{
				if(portrait.isSpecial != isSpecial)
				{
					portrait.isSpecial = isSpecial;
				
					portrait.portrait.changeSpecialIconVisible(isSpecial);
					portrait.portrait.setSpecialActive(isSpecial);
				}
			}
		}
		
		/// <summary>
		/// Handler for a portrait's own destroy animation: it unsubscribes, moves the matching
		/// entry to the trash list and closes the gap by laying the row out again.
		/// </summary>
		private void portraitDestroyAnim(BattlePortrait portrait)
		{
			portrait.onAnimateDestroy -= portraitDestroyAnim;

			for(int i = 0; i < _portraits.Count; i++)
			{
				if(_portraits[i].portrait == portrait)
				{
					removePortrait(_portraits[i]);
					
				}
			}
			updatePortraitsPositions();
			
		}
		
		/// <summary>
		/// Waits one frame, then proceeds only if the entry is still tracked.
		/// </summary>
		private IEnumerator destroyPortrait(PortraitMeta portrait, float time)
		{
			yield return null;
			
			if(portrait != null && _portraits.Contains(portrait))
			{
				BattlePortrait pt = portrait.portrait;
			}
		}
		
		public BattlePortrait getPortraitById(int heroId)
		{
			PortraitMeta portrait = _portraits.Find(delegate (PortraitMeta meta)
			{
				return meta.heroId == heroId;
			});

			if(portrait != null)
			{
				return portrait.portrait;
			}
			
			return null;
		}

		/// <summary>
		/// Returns the first entry in the given slot; unarranged portraits answer to -1.
		/// </summary>
		public BattlePortrait getPortraitByPosition(int portraitPosition)
		{
			for (int i = 0; i < _portraits.Count; i++)
			{
				var ptr = _portraits[i];
				if (ptr.position == portraitPosition)
				{
					return ptr.portrait;
				}
			}

			return null;
		}

		public List<BattlePortrait> getBattlePortraits(HeroSide side)
		{
			List<BattlePortrait> result = new List<BattlePortrait>();
			List<PortraitMeta> targetPortraits = _portraits.FindAll(delegate (PortraitMeta portrait)
			{
				return portrait.side == side;
			});
			
			for(int i = 0; i < targetPortraits.Count; i++)
			{
				result.Add(targetPortraits[i].portrait);
			}
			
			return result;
		}
		
		/// <summary>
		/// Only detaches the entry; the GameObject is destroyed later by clearPortraits.
		/// </summary>
		private void removePortrait(PortraitMeta portrait)
		{
			if(portrait != null && _portraits.Contains(portrait))
			{
				if(portrait.portrait != null)
				{
					_trashPortraits.Add(portrait.portrait.gameObject);
				}

				_portraits.Remove(portrait);
			}
		}

		/// <summary>
		/// Destroys every tracked and trashed portrait object and empties both lists.
		/// </summary>
		public void clearPortraits()
		{
			for(int i = 0; i < _portraits.Count; i++)
			{
				UnityEngine.Object.Destroy(_portraits[i].portrait.gameObject);
			}
			_portraits.Clear();
			
			for (int i = 0; i < _trashPortraits.Count; i++)
			{
				UnityEngine.Object.Destroy(_trashPortraits[i]);
			}
			_trashPortraits.Clear();
		}

        public void showState(int portraitId, string stateName, bool isPoisonOrStun)
        {
            var portrait = _portraits.Find(meta => meta.heroId == portraitId);
            if (portrait != null)
                portrait.portrait.showState(stateName, isPoisonOrStun);
        }

        public void hideSpecialName(int portraitId)
        {
            var portrait = _portraits.Find(meta => meta.heroId == portraitId);
            if (portrait != null)
                portrait.portrait.hideSpecialName();
        }
		
		public void changeSpecialVisible(bool visible)
		{
			for(int i = 0; i < _portraits.Count; i++)
			{
				_portraits[i].portrait.toggleTacticVisible(visible);
			}
		}
	}
}
