using System;
using System.Collections.Generic;
using GameGUI.ListView;
using UnityEngine;

namespace GameGUI.Windows.HeroTask
{
	/// <summary>
	/// List of the hero tasks, one HeroTaskItem a task, with their prepare and claim buttons.
	/// </summary>
	public class HeroTasksListWindow : GUIDialog, IHeroTasksList
	{
		[SerializeField] private ItemsListView _tasks;

		private readonly ItemsListViewModel<HeroTaskWrapper> _model = new ItemsListViewModel<HeroTaskWrapper>();

		public event Action<HeroTaskItem> onPrepare;
		public event Action<HeroTaskItem> onClaim;

		protected override void Awake()
		{
			base.Awake();
			_tasks.onSetData = (data, item) =>
			{
				var taskItem = item.GetComponent<HeroTaskItem>();
				taskItem.onPrepare = x => onPrepare?.Invoke(x);
				taskItem.onClaim = x => onClaim?.Invoke(x);
				taskItem.show((HeroTaskWrapper)data);
			};
			_tasks.viewModel = _model;
		}

		/// <summary>
		/// The rows are drawn again even for the same wrappers, which the model keeps a task while its state changes.
		/// </summary>
		public void replace(List<HeroTaskWrapper> data)
		{
			_model.replace(data);
			_model.refresh(true);
		}

		public void remove(HeroTaskWrapper data)
		{
			_model.remove(data);
			_model.refresh();
		}
	}
}
