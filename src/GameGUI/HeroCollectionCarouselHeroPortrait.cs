/*
 * Carousel cell for the hero collection that shows a hero with experience stars, stamina, status
 * coloring and a notification badge. Awake loads the widget prefabs, and SetEnvironment stores the
 * collected flag and the callbacks. Init may run many times on the same cell as it is refilled
 * with other heroes. For that reason it creates the child widgets only once and clears the
 * previous hero's badge and listener before adding new ones. Dispose undoes the upgrade-arrow
 * subscription.
 */
using UnityEngine;
using UnityEngine.UI;

using System;

using Data;
using Data.GameObjects;

using Platform;

using GameGUI;
using GameGUI.Notification;
using GameGUI.Widgets;

namespace GameGUI
{
	public class HeroCollectionCarouselHeroPortrait: HeroPortrait, ICarouselItem<PlayerHero>, IDisposable
	{
		HeroPortraitExperience _portraitExperiencePrefab;
		HeroPortraitStamina _portraitStaminaPrefab;

		Action<HeroPortraitExperience> _syncUpgradeArrow;
		bool _collected;
		UnityEngine.Events.UnityAction _removeNotification;

		public PlayerHero Data { get; set; }
		public RectTransform Rect { get { return (RectTransform)transform; } }

		protected override void Awake()
		{
			base.Awake();

			_portraitExperiencePrefab = HeroPortraitExperience.prefab();
			_portraitStaminaPrefab = HeroPortraitStamina.prefab();
		}

		public void SetEnvironment(bool collected, Action<HeroPortrait> onClicked, Action<PlayerHero> _onHeroChanged, Action _onAnimationFinished, Action<HeroPortraitExperience> syncUpgradeArrow)
		{
			_collected = collected;
			// Wrapped so the callback gets the hero set by the latest Init, not the hero present
			// when the callbacks were wired.
			onHeroChanged = () => { _onHeroChanged(Data); };
			this.onStarAnimationFinished = _onAnimationFinished;
			this.onStaminaAnimationFinished = _onAnimationFinished;
			this._syncUpgradeArrow = syncUpgradeArrow;
			var btn = GetComponent<ButtonExtended>();
			btn.onClick.AddListener(() =>
			{
				onClicked(this);
			});
		}

		public void Init(PlayerHero data)
		{
			Data = data;

			// controls
			var portraitExperience = Platform.SceneUtils.findChild<HeroPortraitExperience>(gameObject);
			// Subscriptions are made only when this widget is first created, so refilling the cell
			// does not stack handlers; the upgrade-arrow sync is wired only for collected heroes.
			if (portraitExperience == null)
			{
				portraitExperience = GUIUtils.dupe(_portraitExperiencePrefab).init(this);
				if (_collected == true)
				{
					portraitExperience.onAfterInitialUpdate += _syncUpgradeArrow;
				}
				if (onStarAnimationFinished != null)
				{
					portraitExperience.onExperienceAnimationComplete += onStarAnimationFinished;
				}
			}

			if (this.stamina == null)
			{
				this.stamina = GUIUtils.dupe(_portraitStaminaPrefab);
			}
			else
			{
				this.stamina.Clear();
			}
			this.stamina.init(this, false, 4f);

			clearPortraitMaterial();
			clearRibbonMaterial();

			//update hero widgets
			this.initFrom(Data);

			// Open heroes are tinted by level progress, and on-duty heroes get the freeze color at
			// full strength; other statuses keep the cleared material.
			if (Data.status == GOHeroStatus.open)
			{
				colorize(Color.white, Data.levelProgressNormalized());
			}
			else if (Data.status == GOHeroStatus.on_duty)
			{
				colorize(GUIConstant.ColorFreeze, 1f);
			}

			//add notification
			Platform.SceneUtils.removeComponent<Notifiable>(gameObject, true);
			var notificationWidget = transform.GetComponentInChildren<NotificationWidget>();
			if (notificationWidget != null)
			{
				GameObject.Destroy(notificationWidget.gameObject);
			}

			// Collected heroes are badged for upgrades, and uncollected ones for being new or
			// unlockable.
			var target = _collected ? gameObject.notifyAboutMe(Data.id, NotificationType.HeroUpgrade)
				: gameObject.notifyAboutMe(Data.id, NotificationType.HeroNew, NotificationType.HeroUnlock);
			//correct coloring
			target.onWidgetCreated += (NotificationWidget widget) => {
				// Adds the badge graphics to the button's target graphics so they tint along with
				// the button's states.
				var btn = GetComponent<ButtonExtended>();
				btn.addTargetGraphic(widget.bkg);
				btn.addTargetGraphic(widget.text);
			};
			// Removed first so a refilled cell never keeps the previous hero's remove listener;
			// uncollected heroes then clear their badge on click.
			if (_removeNotification != null)
			{
				GetComponent<Button>().onClick.RemoveListener(_removeNotification);
				_removeNotification = null;
			}
			if (_collected == false)
			{
				_removeNotification = target.removeNotification;
				GetComponent<Button>().onClick.AddListener(_removeNotification);
			}
		}

		public void Clear()
		{}

		public void Dispose()
		{
			var portraitExperience = Platform.SceneUtils.findChild<HeroPortraitExperience>(gameObject);
			if (portraitExperience != null)
			{
				portraitExperience.onAfterInitialUpdate -= _syncUpgradeArrow;
			}
		}
	}
}
