/*
 * Plays the opening of a gear booster bag: it picks bag sprites from the booster id, shows the
 * tier range and, for an opened booster, the gear item received. The Animator advances on the
 * NextState trigger. That trigger fires at once when autoOpen is set, and on each left mouse press
 * once the wrapper init has enabled click-to-advance. boosterOpenComplete runs the stored
 * completion callback and then destroys the object.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

using GameGUI;
using GameGUI.Windows.Gear;

using Platform;
using Server;

public class GearBooster : MonoBehaviour
{
	public Image bagImage;
	public Image bagImageOverlay;
	public Image bagImage_Open;
	public Image bagImage_OpenOverlay;
	public GameObject gearItemObj;
	public GearItem gearItem;
	public Text textTier;

	LazyInjection<IResourceManager> _resourceManager = new LazyInjection<IResourceManager>();
	LazyInjection<IGameEffects> _gameEffects = new LazyInjection<IGameEffects>();

	/// <summary>
	/// Set only by the wrapper init; invoked in boosterOpenComplete.
	/// </summary>
	System.Action _onAnimationComplete;
	bool _isUpdateOnClick = false;

	const string BagName = "itembag_{0}_base";
	const string BagOpenName = "itembag_{0}_open";

	Animator __animator;
	Animator _animator
	{
		get 
		{
			if (__animator == null)
			{
				__animator = GetComponent<Animator>();
			}
			return __animator;
		}
	}

	void Update()
	{
		if (_isUpdateOnClick == true && Input.GetMouseButtonDown(0) == true)
		{
			_animator.SetTrigger("NextState");
		}
	}

	public void init(GameGUI.Screens.BoosterWrapper boosterWrapper, bool autoOpen, System.Action onComplete)
	{
		_onAnimationComplete = onComplete;
		init(boosterWrapper.boosterId);
		showTier(boosterWrapper.available_item_tiers);

		string itemId = string.Empty;
		int itemCount = 0;
		// Takes the first entry with a positive count, in the dictionary's enumeration order; only
		// that one item is shown.
		foreach (KeyValuePair<string, int> item in boosterWrapper.handle.recompense.inventory)
		{
			if (item.Value > 0)
			{
				itemId = item.Key;
				itemCount = item.Value;
				break;
			}
		}

		GearWrapper gearWrapper = new GearWrapper(itemId);
		gearWrapper.status = GearStatus.Obtained;
		gearWrapper.count = itemCount;
		setItem(gearWrapper);
		// The handle is disposed only after its reward has been copied into the gear wrapper.
		boosterWrapper.handle.Dispose();

		//auto open
		_gameEffects.instance.unblockInput(global::GameGUI.BlockSender.BoosterScreen);
		_isUpdateOnClick = true;
		if (autoOpen == true)
		{
			_animator.SetTrigger("NextState");
		}
	}

	public void init(Game.Store.Booster booster)
	{
		// When present, an imitate id picks the bag art in place of the product id.
		string boosterId = string.IsNullOrEmpty(booster.client.imitate) ? booster.product_id : booster.client.imitate;
		init(boosterId);
		showTier(booster.client.available_item_tiers);
	}

	public void init(string id)
	{
		loadGearBag(id);
	}

	public void setItem(global::GameGUI.Windows.Gear.GearWrapper gearWrapper)
	{
		bool visualizeOptions = true;
		gearItem.update(gearWrapper, visualizeOptions);
		// The shown name is the localized text for item/<id>/name followed by the count in
		// parentheses.
		gearItem.setName(string.Format("{0} ({1})", TheGame.ioc.getClass<global::Data.ILocalization>().localizedOrKey(string.Format("item/{0}/name", gearWrapper.id)), gearWrapper.count.ToString()));
	}

	void loadGearBag(string boosterId)
	{
		// Only the part before the first underscore selects the sprites: the id abc_2 loads
		// itembag_abc_base and itembag_abc_open.
		string[] ids = boosterId.Split('_');
		if (ids.Length == 0)
			return;

		Sprite spriteBag = GUIUtils.getBundledSprite(_resourceManager.instance, "Shop", string.Format(BagName, ids[0]));
		Sprite spriteBagOpen = GUIUtils.getBundledSprite(_resourceManager.instance, "Shop", string.Format(BagOpenName, ids[0]));
		bagImage.sprite = spriteBag;
		// Overlays are optional and are updated only when assigned.
		if (bagImageOverlay != null)
			bagImageOverlay.sprite = spriteBag;
		bagImage_Open.sprite = spriteBagOpen;
		if (bagImage_OpenOverlay != null)
			bagImage_OpenOverlay.sprite = spriteBagOpen;
	}

	public void boosterOpenComplete()
	{
		if (_onAnimationComplete != null)
			_onAnimationComplete();

		Destroy(this.gameObject);
	}

	public void showTier(int tier)
	{
		showTier(tier.ToRoman());
	}

	public void showTier(List<int> tiers)
	{
		// With no tiers, the previous text is left unchanged.
		if (tiers == null || tiers.Count == 0)
		{
			return;
		}

		if (tiers.Count == 1)
		{
			showTier(tiers[0].ToRoman());
			return;
		}

		// Only the first two tiers are used: [2, 4, 5] shows tiers 2 and 4, joined by a hyphen.
		showTier(string.Format("{0}-{1}", tiers[0].ToRoman(), tiers[1].ToRoman()));
	}

	void showTier(string tierText)
	{
		textTier.text = tierText;
	}
}
