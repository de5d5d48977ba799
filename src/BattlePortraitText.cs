/*
 * Drives the floating text over a battle portrait, filling labels for damage, healing, special
 * abilities and status states and starting the matching animator trigger. Each show method sets
 * text and colour, then fires one trigger ("ShowDamage", "ShowCrit", "ShowSpecial" or
 * "ShowState"), then moves the panel vertically to the offset it is given. Hiding is not done
 * here: hideDamage only raises onHideStart for subscribers. The Animator and RectTransform are
 * looked up on first use and cached.
 */
using System;
using UnityEngine;
using TMPro;
using GameGUI;

public class BattlePortraitText: MonoBehaviour
{
	[Header("Damage Text")]
	public TextMeshProUGUI damageText;

	public TextMeshProUGUI plusText;
	public TextMeshProUGUI qteText;
	public TextMeshProUGUI dmgText;
	public TextMeshProUGUI hpText;
	public TextMeshProUGUI critText;

	public Color damageColor;
	public Color healColor;

	public float damageSize;
	public float critSize;

	[Header("Special Text")]
	public TextMeshProUGUI specialName;

	public TextMeshProUGUI specialDescription;

	[Header("Special Text")]
	public TextMeshProUGUI stateDescription;

	public Color dodgeBlockFreeAttackColor;
	public Color poisonStunColor;

	public event Action onHideStart;

	private Animator __animator;
	private Animator _animator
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

	private RectTransform __rectTransform;
	private RectTransform _rectTransform
	{
		get
		{
			if (__rectTransform == null)
			{
				__rectTransform = GetComponent<RectTransform>();
			}
			return __rectTransform;
		}
	}

	/// <summary>
	/// A zero baseDamage hides instead of showing. On a crit the QTE bonus is folded into one
	/// number (base 120, qte 30 gives "150"). Otherwise the labels read "120", "+", "30", and the
	/// plus and QTE labels show only when qte is above zero.
	/// </summary>
	public void showDamage(int baseDamage, int qteDamage, bool isCrit, bool isHeal, float positionOffset)
	{
		if (baseDamage == 0)
		{
			hideDamage();
			return;
		}
		
		if (isCrit)
		{
			damageText.text = (baseDamage + qteDamage).ToString();
		}
		else
		{
			damageText.text = baseDamage.ToString();
			qteText.text = qteDamage.ToString();
		}

		damageText.color = isHeal ? healColor : damageColor;
		damageText.fontSize = isCrit ? critSize : damageSize;
		plusText.fontSize = isCrit ? critSize : damageSize;
		qteText.fontSize = isCrit ? critSize : damageSize;

		damageText.gameObject.SetActive(true);
		plusText.gameObject.SetActive(qteDamage > 0 && !isCrit);
		qteText.gameObject.SetActive(qteDamage > 0 && !isCrit);
		dmgText.gameObject.SetActive(!isCrit && !isHeal);
		hpText.gameObject.SetActive(isHeal);
		critText.gameObject.SetActive(isCrit);
		_animator.SetTrigger (isCrit ? "ShowCrit" : "ShowDamage");

		// Keeps the current x and replaces only y with positionOffset; this is repeated in every
		// show method.
		Vector2 pos = _rectTransform.anchoredPosition;
		_rectTransform.anchoredPosition = new Vector2 (pos.x, positionOffset);
	}

	public void showSpecial(string specName, string specDescription, bool isActive, float positionOffset)
	{
		specialName.text = specName;
		specialDescription.text = specDescription;
		specialName.color = isActive ? GUIConstant.settings.abilityColors.activeSpecialColor : GUIConstant.settings.abilityColors.passiveSpecialColor;
		_animator.SetTrigger ("ShowSpecial");
		Vector2 pos = _rectTransform.anchoredPosition;
		_rectTransform.anchoredPosition = new Vector2 (pos.x, positionOffset);
	}

	public void showState(string state, bool isPoisonStun, float positionOffset)
	{
		stateDescription.text = state;
		stateDescription.color = isPoisonStun ? poisonStunColor : dodgeBlockFreeAttackColor;
		_animator.SetTrigger ("ShowState");
		Vector2 pos = _rectTransform.anchoredPosition;
		_rectTransform.anchoredPosition = new Vector2 (pos.x, positionOffset);
	}

	/// <summary>
	/// Raises the event only when someone has subscribed, so calling it with no listeners does
	/// nothing.
	/// </summary>
	public void hideDamage()
	{
		if (onHideStart != null)
		{
			onHideStart();
		}
	}

	/// <summary>
	/// Clears a pending "ShowSpecial" trigger so the special animation does not replay from a
	/// trigger that was never consumed.
	/// </summary>
	public void showSpecialEnd()
	{
		_animator.ResetTrigger ("ShowSpecial");
	}

}
