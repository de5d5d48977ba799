/*
 * A messenger is created through append under a parent and started by setting canShow. Every state
 * change, whether canShow, the source id or a model update for its type, goes through restart.
 * restart stops the running cycle, hides the bubble and begins a new cycle when showing is
 * allowed.
 */
using System.Collections;
using Data;
using UnityEngine;
using UnityEngine.UI;

namespace GameGUI.TauntMessage
{
	/// <summary>
	/// Speech bubble over a map object: while it may show, it asks the model for the source's next
	/// message, waits the given delay, shows it for the model's show time, and asks again. Without a
	/// taunt model registered it stays hidden.
	/// </summary>
	public class TauntMessenger : MonoBehaviour
	{
		[SerializeField] private GameObject _bubble;
		[SerializeField] private Text _text;
		[SerializeField] private Text _userName;

		private ITauntMessageModel _model;
		private readonly LazyInjection<ILocalization> _localization = new LazyInjection<ILocalization>();
		private MessageSource _type;
		private string _sourceId;
		/// <summary>
		/// Starts false, so an appended messenger stays quiet until canShow is set to true.
		/// </summary>
		private bool _canShow;
		private Coroutine _cycle;

		public bool canShow
		{
			set
			{
				// A repeated value is ignored, so the running cycle is not reset.
				if (_canShow == value)
					return;
				_canShow = value;
				restart();
			}
		}

		public static TauntMessenger append(Component parent, MessageSource type, string sourceId)
		{
			var messenger = TheGame.ioc.getClass<IGUILoader>().loadWidget<TauntMessenger>(parent.transform, false);
			messenger._type = type;
			messenger._sourceId = sourceId;
			// No cycle starts here; only canShow, changeSourceId or a model update begin one.
			return messenger;
		}

		private void Awake()
		{
			_bubble.SetActive(false);
			// With no model, every restart keeps the bubble hidden.
			_model = TheGame.ioc.getClass<ITauntMessageModel>(true);
			if (_model != null)
				_model.onMessagesUpdated += onMessagesUpdated;
		}

		private void OnDestroy()
		{
			if (_model != null)
				_model.onMessagesUpdated -= onMessagesUpdated;
		}

		public void changeSourceId(string sourceId)
		{
			if (_sourceId == sourceId)
				return;
			_sourceId = sourceId;
			restart();
		}

		/// <summary>
		/// Updates for other source types are ignored.
		/// </summary>
		private void onMessagesUpdated(MessageSource type)
		{
			if (type == _type)
				restart();
		}

		private void restart()
		{
			if (_cycle != null)
				StopCoroutine(_cycle);
			_cycle = null;
			_bubble.SetActive(false);
			// Coroutines can only start on an active component, so an inactive messenger runs
			// nothing until the next restart.
			if (_canShow && _model != null && isActiveAndEnabled)
				_cycle = StartCoroutine(showMessages());
		}

		private IEnumerator showMessages()
		{
			while (true)
			{
				int showDelay;
				var message = _model.nextMessage(_type, _sourceId, out showDelay);
				if (message == null)
				{
					// With no message yet, it waits the type's timeout and asks again.
					yield return new WaitForSeconds(_model.typeTimeout(_type));
					continue;
				}
				// The delay comes before the bubble shows.
				yield return new WaitForSeconds(showDelay);
				_text.text = _localization.instance.localizedOrKey(message.text);
				_userName.text = message.userName;
				_bubble.SetActive(true);
				yield return new WaitForSeconds(_model.showTime);
				_bubble.SetActive(false);
			}
		}
	}
}
