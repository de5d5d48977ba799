using UnityEngine;

namespace Thirdparty
{
    public static class FacebookInitialization
    {
        /// <summary>
        /// The Facebook SDK is not part of this build, so there is nothing to start.
        /// </summary>
        public static void init()
        {
            Debug.Log("[FacebookInitialization] no Facebook SDK in this build");
        }
    }
}
