/*
 * Shows one hero ability as an icon with a localized, coloured name, and on a single click opens a
 * tooltip describing it. attachPopup stores the ability data and clears any cached text, and the
 * first click after that builds the title and description from localization keys, filling
 * placeholders from the ability and, when given, its hero. For the faction damage bonus ability
 * the description also names the faction template whose bonus targets the hero's faction.
 */
using Common;
using Data;
using Data.GameObjects;
using GameGUI.Windows;
using Platform;
using StringInject;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace GameGUI.Windows.HeroInfo
{
	public class HeroAbility : MonoBehaviour
	{
		[SerializeField]
		private Text _name;

		[SerializeField]
		private Image _icon;

		private readonly LazyInjection<IGUILoader> _guiLoader = new LazyInjection<IGUILoader>();

		private readonly LazyInjection<ILocalization> _localization = new LazyInjection<ILocalization>();

		private readonly LazyInjection<Game.IHeroesLibrary> _heroesLibrary = new LazyInjection<Game.IHeroesLibrary>();

		private object _data;

		private string _tooltipTitle;

		private string _tooltipDescription;

		public HeroAbility()
		{
		}

		public void showAbility(Sprite sprite, string abilityName, Color abilityTextColor)
		{
			base.GetComponent<GUILocalized>().translate(this._name, new object[]
			{
				abilityName
			});
			this._icon.sprite = sprite;
			this._name.color = abilityTextColor;
		}

		public void attachPopup(object data)
		{
			ButtonExtended orAddComponent = base.gameObject.getOrAddComponent<ButtonExtended>();
			this._data = data;
			// Clearing the cached text makes the next click rebuild it for the new data.
			this._tooltipTitle = (this._tooltipDescription = null);
			// Removing before adding keeps one showTooltip handler even when attachPopup is called
			// repeatedly on the same object.
			orAddComponent.onClickSingle -= new Action(this.showTooltip);
			orAddComponent.onClickSingle += new Action(this.showTooltip);
		}

		private void showTooltip()
		{
			if (this._tooltipDescription == null)
			{
				this.initText(this._data);
			}
			Tooltip tooltip = this._guiLoader.instance.loadPanel<Tooltip>(base.transform);
			Tooltip.Settings settings = new Tooltip.Settings
			{
				title = this._tooltipTitle,
				description = this._tooltipDescription,
				appendToGO = base.gameObject
			};
			tooltip.show(settings);
		}

		private void initText(object data)
		{
			GOHeroAbility goheroAbility;
			GOHero goHero = null;
			// data is either an object array holding the ability then its hero, or the ability
			// alone, in which case goHero stays null.
			object[] array = data as object[];
			if (array != null)
			{
				goheroAbility = (GOHeroAbility)array[0];
				goHero = (GOHero)array[1];
			}
			else
			{
				goheroAbility = (GOHeroAbility)data;
			}
			this._tooltipTitle = this._localization.instance.localizedOrKey(new string[]
			{
				"hero/ability",
				goheroAbility.AbilityType.ToString().ToLower(),
				"name"
			});
			this._tooltipDescription = this._localization.instance.localizedOrKey(new string[]
			{
				"hero/ability",
				goheroAbility.AbilityName,
				"description"
			});
			// Placeholders are filled from the hero first and then from the ability.
			this._tooltipDescription = this._tooltipDescription.Inject((object)goHero);
			this._tooltipDescription = this._tooltipDescription.Inject((object)goheroAbility);
			// This branch reads the hero's faction, so it needs the array form of data. It scans
			// every faction template for a faction_damage_bonus ability targeting that faction;
			// the last match's key is used, or an empty string if none match.
			if (goheroAbility.AbilityName == "faction_damage_bonus")
			{
				string text = string.Empty;
				GOHeroFaction faction = goHero.Faction;
				Dictionary<string, GOHeroTemplate> factionsParams = this._heroesLibrary.instance.factionsParams;
				using (Dictionary<string, GOHeroTemplate>.Enumerator enumerator = factionsParams.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						using (Dictionary<string, GOHeroTemplateAbility>.Enumerator enumerator2 = enumerator.Current.Value.parameters.abilities.GetEnumerator())
						{
							while (enumerator2.MoveNext())
							{
								if (enumerator2.Current.Key == "faction_damage_bonus" && enumerator2.Current.Value.target_faction == faction)
								{
									text = enumerator.Current.Key;
								}
							}
						}
					}
				}
				this._tooltipDescription = this._tooltipDescription.InjectSingleValue("target_faction", text, new int?(0));
			}
		}
	}
}
