using UnityEngine;

namespace Thirdparty
{
    /// <summary>
    /// The AppsFlyer attribution service. Its SDK is not part of this build, so no install data
    /// arrives: the partner is only what setPartner was given and the AppsFlyer id is empty.
    /// </summary>
    public class AppsFlyerPirates : IAppsFlyerPirates, IPartnerSource
    {
        private const string LogTag = "AppsFlyerPirates";

        private string _partner = string.Empty;

        public static string getAppsflyerId()
        {
            return string.Empty;
        }

        public void init()
        {
            Debug.LogFormat("[{0}] no AppsFlyer SDK; partner '{1}'", LogTag, _partner);
        }

        public void setPartner(string partner)
        {
            _partner = partner ?? string.Empty;
        }

        public string getPartner()
        {
            return _partner;
        }
    }
}
