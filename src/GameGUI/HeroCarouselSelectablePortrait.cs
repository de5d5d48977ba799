/*
 * Marks the portrait as selected, with a success toggle and darkening, when the list's team view
 * model holds a hero with the same id; the check reruns after Init and after each click.
 */
using Data;
using Data.GameObjects;
using GameGUI.ListView;

namespace GameGUI
{
	public class HeroCarouselSelectablePortrait : HeroCarouselPortrait
	{
		public override void Init(PlayerHero data)
		{
			base.Init(data);

			setHeroSelected();
		}

		protected override void onHeroClicked()
		{
			base.onHeroClicked();
			// Runs after the click handler has already called onClicked, so any team change made
			// there is reflected here.
			setHeroSelected();
		}

		public void setHeroSelected()
		{
			var isSelected = isHeroSelected(Data);
			GUIUtils.toggleSuccess(gameObject, isSelected);

			var portrait = gameObject.GetComponent<HeroPortrait>();
			portrait.setDarkened(isSelected);
		}

		bool isHeroSelected(PlayerHero data)
		{
			var _teamViewModel = this._teamViewModel;
			return (_teamViewModel.has(hero => hero.id == data.id));
		}
	}
}
