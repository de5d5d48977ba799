/*
 * Declares the booster screen view: present a booster with an opened callback, present heroes,
 * open a chest, expose the shown index and count, and signal continue and close.
 */
using System;
using UnityEngine;
namespace GameGUI.Screens
{
	public interface IBoosterScreenView
	{
		Action onAskClose { get; set; }
		event Action onContinue;
		int showingIndex { get; }
		int showingCount { get; }
		string continueButtonState { set; }
		bool closeButton { set; }
		Vector3 chestRewardBlenderPosition { get; }
		void init();
		void toggleTitleCurrency(bool show);
		void presentBooster(string boosterName, string boosterId, Action onOpened);
		void presentHero(BoosterHero item);
		void openChest();
		void clean();
		void close();
	}
}
