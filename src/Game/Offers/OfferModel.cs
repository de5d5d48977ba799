/*
 * Exposes the player's current offer and a locally saved record of the offer the player has seen.
 * onOffersChanged is raised when the server state at "offers.current" changes. The tracking starts
 * in the constructor and is cancelled in Dispose. OfferSaveData stores an offer's id and start
 * time.
 */
namespace Game.Offers {
	using Common;
	using Data;
	using Data.GameObjects;
	using Server;

	using System;
	using System.Collections.Generic;
	
	public class OfferModel : ServerModel, IOfferModel {
		const string LogTag = "OfferModel";
		const string SaveFile = "offer_save.json";
		
		ILog _log;
		IGameModel _gameModel;

		/// <summary>
		/// The first ILog goes to the base class and the second is the one stored here.
		/// </summary>
		public OfferModel(ILog log, IServer server, ILog _log, IGameModel _gameModel) : base(log, server, false) {
			this._log = _log;
			this._gameModel = _gameModel;
			stateChangeTrack("offers.current", onOffersChangedHandler);
		}

		public event Action onOffersChanged;

		public override void Dispose() {
			stateChangeTrackCancel("offers.current", onOffersChangedHandler);
			base.Dispose();
		}

		void onOffersChangedHandler(string command, Dictionary<string, object> args) {
			if(onOffersChanged != null)
				onOffersChanged();
		}

		/// <summary>
		/// Each read loads the save file again, and each write saves it at once.
		/// </summary>
		public OfferSaveData userSeenOffer {
			get {
				return _gameModel.localLoad<OfferSaveData>(SaveFile);
			}
			set {
				_gameModel.localSave(value, SaveFile);
			}
		}

		/// <summary>
		/// Returns null when there are no offers or no current offer, otherwise the value of the
		/// first current entry.
		/// </summary>
		public OfferData getOfferData() {
			if(_gameModel.player.offers == null || _gameModel.player.offers.current == null) {
                return null;
            }
            return _gameModel.player.offers.current.first().Value;
		}
	}
	
	public class OfferSaveData {
		public string shownOfferId;
		public long started_at;
		
		public OfferSaveData() {}

		public static OfferSaveData fromOfferData(OfferData offer) {
			return new OfferSaveData{shownOfferId = offer.id,
				started_at = offer.started_at};
		}

		/// <summary>
		/// The same reference is equal and a null argument is not. Otherwise both the id and
		/// started_at must match, so the same id with a new start time is not equal.
		/// </summary>
		public bool equals(OfferSaveData second) {
			if(this == second)
				return true;
			if(this == null || second == null)
				return false;
			
			return shownOfferId == second.shownOfferId && started_at == second.started_at;
		}
	}
}
