/*
 * One quest row. It localizes the name and description under "dialog/quests" from the quest's
 * template id, refills the reward panel, and shows the claim button only for a finished quest. A
 * click reports the quest id and the button's world position through onClaim.
 */
using System;
using Data;
using Game.Quest;
using UnityEngine;
using UnityEngine.UI;

namespace GameGUI.Windows.Quests
{
	/// <summary>
	/// One quest row: name, description, reward and, once finished, the claim button.
	/// </summary>
	public class QuestItem : MonoBehaviour
	{
		private const string LocPathBase = "dialog/quests";

		[SerializeField] private Text _title;
		[SerializeField] private Text _description;
		[SerializeField] private RewardPanel _reward;
		[SerializeField] private Button _claimButton;

		private readonly LazyInjection<ILocalization> _localization = new LazyInjection<ILocalization>();
		/// <summary>
		/// The id is kept so that the single listener added in Awake reports whichever quest the
		/// row shows now.
		/// </summary>
		private string _questId;

		public Action<string, Vector3> onClaim;

		private void Awake()
		{
			// The button's position is read at click time, not at show time.
			_claimButton.onClick.AddListener(() => onClaim?.Invoke(_questId, _claimButton.transform.position));
		}

		public void show(QuestWrapper quest)
		{
			_questId = quest.template.id;
			_title.text = _localization.instance.localizedOrKey(LocPathBase, _questId, "name");
			_description.text = _localization.instance.localizedOrKey(LocPathBase, _questId, "description");
			// Cleared first so a reused row does not keep the rewards of its previous quest.
			_reward.clear();
			_reward.setRewards(quest.template.rewards);
			_claimButton.gameObject.SetActive(quest.isFinished);
		}
	}
}
