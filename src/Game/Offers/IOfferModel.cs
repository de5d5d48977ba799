/*
 * Declares access to offer data, the seen-offer record and an offers-changed event.
 */
using System;
using Data.GameObjects;

namespace Game.Offers
{
    public interface IOfferModel
    {
        event Action onOffersChanged;

        OfferSaveData userSeenOffer { get; set; }

        OfferData getOfferData();
    }
}
