namespace Thirdparty
{
    /// <summary>
    /// A service that learns which partner (ad network, campaign) brought the player.
    /// </summary>
    public interface IPartnerSource
    {
        /// <summary>
        /// Empty until the partner is known.
        /// </summary>
        string getPartner();
    }
}
