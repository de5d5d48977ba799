using System;
using Data;
using UnityEngine;
using UnityEngine.UI;

namespace GameGUI.TauntMessage
{
	/// <summary>
	/// Panel of the PvP building window where the owner picks the message shown over the building.
	/// </summary>
	public class TauntMessageSubWindow : GUIView
	{
		[SerializeField] private Transform _content;
		[SerializeField] private Button _messagePrefab;
		[SerializeField] private Button _hideButton;

		private ITauntMessageModel _model;
		private readonly LazyInjection<ILocalization> _localization = new LazyInjection<ILocalization>();
		private string _buildingId;
		private string _messageId;

		public event Action onSelected;
		public event Action onHide;

		protected override void Awake()
		{
			base.Awake();
			_messagePrefab.gameObject.SetActive(false);
			_hideButton.onClick.AddListener(() => onHide?.Invoke());
		}

		/// <summary>
		/// Lists the messages for sites (none without a taunt model); the one set now (messageId)
		/// cannot be picked again.
		/// </summary>
		public void initBuilding(string buildingId, string messageId)
		{
			_buildingId = buildingId;
			_messageId = messageId;
			_model = TheGame.ioc.getClass<ITauntMessageModel>(true);
			if (_model == null)
				return;
			foreach (var template in _model.getSettableMessages(Category.pvp_site))
			{
				var id = template.id;
				var button = Instantiate(_messagePrefab, _content);
				button.name = id;
				button.gameObject.SetActive(true);
				button.GetComponentInChildren<Text>().text = _localization.instance.localizedOrKey(template.text);
				button.interactable = id != _messageId;
				button.onClick.AddListener(() => select(id));
			}
		}

		private void select(string messageId)
		{
			_messageId = messageId;
			_model.setBuildingMessage(_buildingId, messageId);
			onSelected?.Invoke();
			onHide?.Invoke();
		}
	}
}
