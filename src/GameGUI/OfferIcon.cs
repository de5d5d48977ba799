/*
 * Offer icon that shows a sprite from the Offers folder, swaps in a matching bundled effect,
 * starts a countdown to the offer's stop time, and forwards button clicks as onClick.
 */
using System;
using Common;
using Platform;
using UnityEngine;
using UnityEngine.UI;

namespace GameGUI
{
	public class OfferIcon : ImageWidget
	{
		[SerializeField] private Button offerButton;
		[SerializeField] private Text timerText;
		
		public event Action onClick;
		
		private ParticleAnimator _effect;
		
		private readonly LazyInjection<IResourceManager> _resourceManager = new LazyInjection<IResourceManager>();

		protected override string spritesFolder { get { return "Offers"; } }
		protected override string imageGOName { get { return string.Empty; } }

		protected override void Awake()
		{
			base.Awake();
			// The click is forwarded only while something is subscribed to onClick.
			offerButton.onClick.AddListener(() =>
			{
				if (onClick != null)
				{
					onClick();
				}
			});
		}

		public void show(string iconId, long stopTimestamp)
		{
			imageName = iconId;

			// The previous effect is released before the new one is attached, so repeated show
			// calls keep one effect.
			if (_effect != null)
			{
				SceneUtils.disableDestroy(ref _effect);
			}

			_effect = GUIUtils.applyBundledEffect(_resourceManager.instance, image.transform,
				"Offers/Effects", iconId);
			
			var guiTimer = TheGame.ioc.getClass<IGUITimer>();
			// The countdown starts only when a timer service is registered and a timer text is
			// assigned.
			if (guiTimer != null && timerText != null)
			{
				guiTimer.createUpdateTimer(GUITimerSettings.fromStop(timerText, stopTimestamp)
					.apply(TimeFormatter.formatTimeLong));
			}
			
			base.show();
		}
	}
}
