/*
 * Fills a battle hero info panel from a GOHero. It loads a HeroPortrait widget into portraitPlace,
 * stretches it over the parent and centres its inner "Portrait" child. It then writes the
 * localized hero name and the rounded base damage and maximum health.
 */
using Common;
using Data;
using Data.GameObjects;
using Platform;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace GameGUI
{
	public class GUIBattleHeroInfo : GUIView
	{
		public void setValues(GOHero hero)
		{
			HeroPortrait portrait = base.guiLoader.instance.loadWidget<HeroPortrait>(this.portraitPlace.transform, false);
			portrait.initFrom(hero);
			RectTransform rect = portrait.GetComponent<RectTransform>();
			rect.fillParent(true, default(Vector2), GUIUtils.Slouch.Center);
			RectTransform portraitRect = portrait.gameObject.findChild<RectTransform>("Portrait", false);
			// Both anchors are set to the centre and the offset to zero, so the inner portrait
			// sits in the middle of the widget.
			portraitRect.anchorMax = (portraitRect.anchorMin = new Vector2(0.5f, 0.5f));
			portraitRect.anchoredPosition = Vector2.zero;
			ILocalization localization = TheGame.ioc.getClass<ILocalization>(false);
			this.heroNameText.text = localization.localizedOrKey(LocPath.Hero.Name(hero.HeroName));
			this.heroDamageText.text = Utils.roundFloat(hero.BaseDamage).ToString();
			this.heroHPText.text = Utils.roundFloat(hero.BaseMaxHealth).ToString();
			portrait.gameObject.getOrAddComponent<Button>().onClick.AddListener(delegate()
			{
			});
		}

		public RectTransform portraitPlace;

		public Text heroNameText;

		public Text heroDamageText;

		public Text heroHPText;
	}
}
