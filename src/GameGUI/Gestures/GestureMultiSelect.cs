using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace GameGUI
{
	/// <summary>
	/// The selector's gesture: one target button per living enemy; the pick is handed on as the
	/// enemy's hero id. When time runs out the first enemy is picked. Its parameters are the
	/// enemies count, the hated enemies' ids, the enemies' ids and their lost health shares.
	/// </summary>
	public class GestureMultiSelect : SpecialGesture
	{
		[SerializeField] private Button[] _targets = new Button[0];
		[SerializeField] private GameObject[] _hateMarks = new GameObject[0];
		[SerializeField] private Image[] _healthBars = new Image[0];
		[SerializeField] private float _defaultDuration = 5f;

		private List<int> _enemiesId = new List<int>();

		public override float getDefaultDuration { get { return _defaultDuration; } }

		public override void setParameters(object parameters)
		{
			object[] values = parameters as object[];
			if (values == null || values.Length < 4)
				return;
			int count = (int)values[0];
			List<int> hated = (List<int>)values[1];
			_enemiesId = (List<int>)values[2];
			List<float> health = (List<float>)values[3];
			for (int i = 0; i < _targets.Length; i++)
			{
				bool isUsed = i < count && i < _enemiesId.Count;
				_targets[i].gameObject.SetActive(isUsed);
				if (i < _hateMarks.Length)
					_hateMarks[i].SetActive(isUsed && hated.Contains(_enemiesId[i]));
				if (i < _healthBars.Length && i < health.Count)
					_healthBars[i].fillAmount = 1f - health[i];
				int index = i;
				_targets[i].onClick.RemoveAllListeners();
				_targets[i].onClick.AddListener(() => select(index));
			}
		}

		public override void stopGesture()
		{
			if (isActive && _enemiesId.Count > 0)
				select(0);
			isActive = false;
		}

		private void select(int index)
		{
			if (index < _enemiesId.Count)
				complete(0, _enemiesId[index], successParticle);
		}
	}
}
