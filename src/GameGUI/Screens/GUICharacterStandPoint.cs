/*
 * Holds one hero model under this transform. replaceHero loads a model from resources only when
 * the hero name changes, destroying the old one, and otherwise reuses it; in both cases it applies
 * the enhance level and plays the animation for the given hero type.
 */
using Data.GameObjects;
using Game;
using UnityEngine;

namespace GameGUI
{
	/// <summary>
	/// Place where a hero model stands on a GUI scene; keeps the model until another hero replaces it.
	/// </summary>
	public class GUICharacterStandPoint : MonoBehaviour
	{
		[SerializeField] private GameObject _preview;

		private HeroController _hero;
		private string _heroId;

		public HeroController hero { get { return _hero; } }

		/// <summary>
		/// Hides or shows the preview and the current model together.
		/// </summary>
		public void togglePreview(bool show)
		{
			_preview.SetActive(show);
			if (_hero != null)
				_hero.gameObject.SetActive(show);
		}

		public void replaceHero(GOHero hero, HeroController.HeroType type)
		{
			// The same hero name keeps the existing model, so only the enhance level and the
			// animation change.
			if (_hero == null || _heroId != hero.HeroName)
			{
				if (_hero != null)
					Destroy(_hero.gameObject);
				var model = TheGame.ioc.getClass<IResourcesObjectFactory>().loadObject(ResourceType.Hero, hero.HeroName);
				// A zeroed local transform puts the model exactly on the stand point at the
				// stand's scale.
				model.transform.SetParent(transform);
				model.transform.localPosition = Vector3.zero;
				model.transform.localEulerAngles = Vector3.zero;
				model.transform.localScale = Vector3.one;
				_hero = model.GetComponent<HeroController>();
				_heroId = hero.HeroName;
			}
			_hero.setEnhance(hero.enhanceLevel);
			_hero.playAnimation(null, type);
		}
	}
}
