/*
 * Shows the quests from a list model built once. setQuests replaces the model's items and
 * refreshes it. Each row's claim is forwarded to this window's onClaim with the quest id and
 * position. The title is set as a localization key.
 */
using System;
using System.Collections.Generic;
using Data;
using Game.Quest;
using GameGUI.ListView;
using UnityEngine;
using UnityEngine.UI;

namespace GameGUI.Windows.Quests
{
	/// <summary>
	/// List of quests (or achievements) with their rewards; finished ones can be claimed.
	/// </summary>
	public class QuestsWindow : GUIDialog
	{
		[SerializeField] private Text _title;
		[SerializeField] private ItemsListView _quests;

		private readonly ItemsListViewModel<QuestWrapper> _model = new ItemsListViewModel<QuestWrapper>();
		private readonly LazyInjection<ILocalization> _localization = new LazyInjection<ILocalization>();

		public event Action<string, Vector3> onClaim;

		public string title { set { _title.text = _localization.instance.localizedOrKey(value); } }

		protected override void Awake()
		{
			base.Awake();
			_quests.onSetData = (data, item) =>
			{
				var questItem = item.GetComponent<QuestItem>();
				// Assigned rather than added, so a reused row keeps a single handler.
				questItem.onClaim = (id, position) => onClaim?.Invoke(id, position);
				questItem.show((QuestWrapper)data);
			};
			_quests.viewModel = _model;
		}

		public void setQuests(List<QuestWrapper> quests)
		{
			// The model's contents are swapped for the new list and then refreshed, so the view
			// redraws them.
			_model.replace(quests);
			_model.refresh(true);
		}
	}
}
