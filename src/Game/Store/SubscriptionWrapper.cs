using Data.GameObjects;

namespace Game.Store
{
    /// <summary>
    /// A subscription template with the player's subscription to it, if any.
    /// </summary>
    public class SubscriptionWrapper
    {
        public string id;
        public Subscription subscriptionProduct;
        public GOSubscription subscription;

        public bool isActive
        {
            get { return subscription != null && subscription.expired_at > now; }
        }

        /// <summary>
        /// The daily reward is due once a day has passed since the last one.
        /// </summary>
        public bool isClaimable
        {
            get { return isActive && subscription.nextAccure <= now; }
        }

        private static long now
        {
            get { return TheGame.ioc.getClass<Server.IServerTime>().nowTimestamp; }
        }
    }
}
