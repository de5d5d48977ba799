using System.Collections.Generic;
using Core;
using Data;

namespace GameGUI.Windows.Chat
{
	/// <summary>
	/// Per-player chat state: muted rooms and the last message read in each room. Muting maps every
	/// numbered division room to one "division" key; read positions are kept per room id.
	/// </summary>
	public class RemoteChatStorage
	{
		private readonly LazyInjection<IEventDispatcher> _eventDispatcher = new LazyInjection<IEventDispatcher>();
		public const string DivisionExcept = "division"; //it is a hardcode, because in case when player on division1, but ID = division_number it is a crunch

		public string last_channel;

		public int reportCount;
		public long lastReportDate;

		public Dictionary<string, MessageID> viewedRooms;
		public List<string> muteRooms;

		public RemoteChatStorage()
		{
			muteRooms = new List<string>();
			reportCount = 0;
			lastReportDate = 0;
			viewedRooms = new Dictionary<string, MessageID>();
		}

		public void updateMuteRooms(string roomID)
		{
			// Any id containing "division" collapses to that key, so muting one division mutes
			// them all.
			if (roomID.Contains(DivisionExcept)){
				roomID = DivisionExcept;
			}

			if (muteRooms.Contains(roomID)){
				muteRooms.Remove(roomID);
			} else{
				muteRooms.Add(roomID);
			}
		}

		public bool isRoomOnMute(string roomID)
		{
			if (roomID.Contains(DivisionExcept)){
				roomID = DivisionExcept;
			}

			return muteRooms.Contains(roomID);
		}

		/// <summary>
		/// The stored read position only moves forward, ordered by chunk and then by chunk_ident.
		/// Positions are keyed by the room id as given, divisions included.
		/// </summary>
		public void updateViewedRooms(string roomID, int chunk, int chunk_ident)
		{
			if (viewedRooms.ContainsKey(roomID)){
				if (viewedRooms[roomID].chunk < chunk){
					viewedRooms[roomID].chunk = chunk;
					viewedRooms[roomID].chunk_ident = chunk_ident;
				} else if (viewedRooms[roomID].chunk == chunk && viewedRooms[roomID].chunk_ident < chunk_ident){
					viewedRooms[roomID].chunk_ident = chunk_ident;
				}
			} else{
				var temp = new MessageID {
					chunk = chunk,
					chunk_ident = chunk_ident
				};
				viewedRooms.Add(roomID, temp);
			}
		}

		/// <summary>
		/// chunk 1 with ident -1 marks an empty room as seen before any message exists.
		/// </summary>
		public void updateEmptyRooms(string roomID)
		{

			if (viewedRooms.ContainsKey(roomID)) {
				viewedRooms[roomID].chunk = 1;
				viewedRooms[roomID].chunk_ident = -1;
			} else {
				var temp = new MessageID {
					chunk = 1,
					chunk_ident = -1
				};
				viewedRooms.Add(roomID, temp);
			}
		}

		public MessageID getViewedRooms(string roomID)
		{
			// Returns a copy. A room never seen reads as chunk 0, ident 0.
			var tempMessageID = new MessageID {chunk = 0, chunk_ident = 0};
			if (viewedRooms.ContainsKey(roomID)){
				tempMessageID.chunk = viewedRooms[roomID].chunk;
				tempMessageID.chunk_ident = viewedRooms[roomID].chunk_ident;
			}
			return tempMessageID;
		}

		public void deleteViewesRooms(string roomID)
		{
			if (viewedRooms.ContainsKey(roomID)){
				viewedRooms.Remove(roomID);
			}
		}
	}

	public class MessageID
	{
		public int chunk;
		public int chunk_ident;
	}
}
