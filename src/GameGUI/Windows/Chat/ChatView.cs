/*
 * Keeps the loaded chat messages sorted newest first and hands them to a ChatCarousel, which
 * builds ChatMessage views through Create. SetupPoolItem either replaces or extends the data list,
 * then rebuilds the carousel via InitItems or, after a history load, passes the merged list to
 * UpdateDataHistory. InitItems must run before any method that uses _carousel. Message views call
 * back into activateContext, which makes sure only one context submenu stays open, and
 * updateSeenMessage, which marks messages seen and raises a GUI event when the newest message is
 * reached.
 */
using Core;
using Data.GameObjects.Chat;
using Data.GameObjects.Clan;
using Facebook.Unity;
using Game;
using Game.Auxiliary;
using GameGUI.Carousel;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace GameGUI.Windows.Chat {
	public class ChatView : MonoBehaviour, ICarouselFactory<Message> {
		private readonly LazyInjection<IEventDispatcher>		_eventDispatcher	= new LazyInjection<IEventDispatcher>();
		private readonly LazyInjection<IPlayerState>			_playerState		= new LazyInjection<IPlayerState>();

		public CarouselChatScroller							_scrollRect;

		public ChatMessage									_chatMessage;

		public Action										onDataEnd;
		public Action<string, Action<RecompenseHelper>>		onDonateHero;
		public Action<string>								onShowInfo;
		public Action<int, int>								onMessageReport;
		public bool											inScrolling		= false;

		private List<ChatMessage>							_messages				= new List<ChatMessage>();
		private List<Message>								_data					= new List<Message>();
		private Message										_lastData;
		private ChatCarousel<Message>						_carousel;
		private int											_lastMessageChunkContext	= -1;
		private int											_lastMessageChunkIdentContext = -1;

		private const int					MaxSmallItems			= 6;

		#region public methods

		/// <summary>
		/// Called by the carousel for each view it needs. Each clone is recorded in _messages so
		/// InitItems can destroy it and UpdateReports can refresh it.
		/// </summary>
		public ICarouselItem<Message> Create(RectTransform parent) {
			var resultGO			= _chatMessage.gameObject.InstantiateInParent<ChatMessage>(parent, false);
			resultGO.SetEnvironment(_playerState.instance.playerId, onShowInfo, onDonateHero, onMessageReport, activateContext, updateSeenMessage);
			_messages.Add(resultGO);

			return resultGO;
		}

		public void SetupPoolItem(List<Message> messages, ChatType chatType, bool afterHistoryLoad = false) {
			// Stored data is dropped when the input is null or empty, when any stored message has
			// a different room than the first incoming one, or for request chats. Otherwise the
			// incoming messages are appended.
			if (messages == null || !messages.Any() || _data.Any(x=>x.room_id != messages.First().room_id) || chatType == ChatType.Request) {
				_data.Clear();
			}
			if (messages != null && afterHistoryLoad && _data != null) {
				//checking for not creating a new queue an resetting a scroller
				var firstMsg					= messages.FirstOrDefault();
				var lastMsg						= _data.LastOrDefault();
				// _data is sorted newest first, so its last item is the oldest loaded message. If
				// the incoming page starts in that same chunk, nothing is added or refreshed.
				if (firstMsg != null && lastMsg != null && firstMsg.chunk == lastMsg.chunk) {
					return;
				}
			}

			// Messages of type none are filtered out, and null input becomes an empty list.
			messages						= messages?.FindAll(x => x.messageType != MessageType.none) ?? new List<Message>();
			_data.AddRange(messages);
			// Sorting is descending by dateTime, so index 0 is the newest message, which
			// updateSeenMessage relies on.
			_data.Sort((x, y) => y.dateTime.CompareTo(x.dateTime));

			if (afterHistoryLoad) {
				_carousel.UpdateDataHistory(_data);
				return;
			}

			InitItems(_data);
		}

		public void InsertItems(List<Message> messages) {
			foreach (var m in messages) {
				_carousel.InsertNewMessage(m);
			}
		}

		public void ResetScroller(Message data) {
			_carousel.ResetScroller();
		}

		public void SkipItems(int count) {
			StartCoroutine(waitScrolling(count));
		}

		/// <summary>
		/// Each step waits one realtime frame, skips one item, then yields again. Three steps
		/// therefore skip three items over several frames.
		/// </summary>
		private IEnumerator waitScrolling(int count) {
			int step				= 0;

			while(step < count) {
				yield return new WaitForSecondsRealtime(0f);
				_carousel.SkipItem();

				step++;
				yield return null;
			}

			inScrolling				= false;
			//set drop scroll event
			if (count != 0 || count == -1) {
				if (_data.Any()) {
					var item		= _carousel.GetFirstVisibleElement();
					updateSeenMessage(item.room_id, item.chunk, item.chunk_ident);
				}
			}
		}

		#endregion

		#region private methods

		private void InitItems(List<Message> data, bool destroyPrev = true, bool resetScroller = true) {
			_lastMessageChunkContext= -1;
			// A fresh carousel is built on every call, and its swapEnd is wired to onDataEnd.
			_carousel				= new ChatCarousel<Message>(_scrollRect, this) {
				swapEnd				= onDataEnd,
			};

			if (destroyPrev) {
				foreach (var message in _messages) {
					Destroy(message.gameObject);
				}
				_messages.Clear();
			}

			_carousel.Init(data);

			// resetScroller defaults to true, so calls from SetupPoolItem always reset the
			// scroller.
			if (resetScroller || _lastData == null) {
				_carousel.ResetScroller();
			}
		}
		#endregion
		public void UpdateRequest(RequestMessage request) {
			var dataMessage			= _data.FirstOrDefault(x => x.requestId == request.id);
			if (dataMessage == null) {
				return;
			}
			var updatedData			= new Message();
			// updatedData now refers to the stored object itself, so the request change is applied
			// in place.
			updatedData				= dataMessage;
			updatedData.requestMessage	= request;
			// Requests that end as fail, reject or apply are removed from the carousel. Any other
			// status only updates the view.
			if (request.requestStatus == RequestStatus.fail || request.requestStatus == RequestStatus.reject || request.requestStatus == RequestStatus.apply) {
				_carousel.DeleteData(dataMessage);
			} else {
				_carousel.UpdateData(dataMessage, updatedData);
			}
		}

		public void UpdateMessage(Message message) {
			// A message is matched by room, chunk and chunk_ident together.
			var dataMessage			= _data.FirstOrDefault(x=>x.room_id == message.room_id && x.chunk == message.chunk && x.chunk_ident == message.chunk_ident);
			if (dataMessage == null) {
				return;
			}
			var updatedData			= new Message();
			updatedData				= dataMessage;
			updatedData.status		= message.status;// chat status readed or updated
			// An empty text keeps the existing text, while status is always copied.
			if (!string.IsNullOrEmpty(message.message)) {
				updatedData.message	= message.message;
			}
			_carousel.UpdateData(dataMessage, updatedData);
		}

		/// <summary>
		/// Marks all loaded messages as not reportable
		/// and refreshes the report button on every message view.
		/// </summary>
		public void UpdateReports() {
			foreach (var message in _data) {
				message.canReport = false;
			}

			foreach (var message in _messages) {
				message.updateReport(false);
			}
		}

		#region Message seen
		public void setSeenEmptyHistory(string roomId) {
			_eventDispatcher.instance.executeEvent("seen_message_notif_gui", roomId);
		}

		private void activateContext(int chunk, int chunk_ident) {
			// The previous message's submenu is closed only when a context was already recorded.
			if(_lastMessageChunkContext != -1 && _lastMessageChunkIdentContext != -1) {
				deactivateContextLastMessage();
			}
			_lastMessageChunkContext = chunk;
			_lastMessageChunkIdentContext = chunk_ident;
		}

		private void updateSeenMessage(string roomId, int chunk, int chunk_ident) {
			//if the message is first in history
			Message dataMessage		= _data.FirstOrDefault();
			if (dataMessage == null) {
				return;
			}
			// While scrolling, a seen update goes through only when the newest message carries
			// isMyNewLabel.
			if (inScrolling) {
				if (!dataMessage.isMyNewLabel) {
					return;
				}
			}
			MessageID messageID		= ChatHelper.updateSeenMessages(roomId, chunk, chunk_ident);
			// The notification fires only when the seen message is the newest one.
			if (dataMessage.chunk == chunk && dataMessage.chunk_ident == chunk_ident) {
				_eventDispatcher.instance.executeEvent("seen_message_notif_gui", roomId);
			}
		}

		private void deactivateContextLastMessage() {
			var lastMessageWindow	= _messages.FirstOrDefault(x => x.Data.chunk == _lastMessageChunkContext && x.Data.chunk_ident == _lastMessageChunkIdentContext);
			// When no view matches, the stored pair is left as is, and activateContext overwrites
			// it next.
			if(lastMessageWindow != null) {
				_lastMessageChunkContext = -1;
				_lastMessageChunkIdentContext = -1;
				lastMessageWindow.closeSubMenu();
			}
		}
		#endregion
	}
}
