using UnityEngine;

namespace Thirdparty
{
    public static class FirebaseInitialization
    {
        /// <summary>
        /// The Firebase SDK is not part of this build, so there is nothing to start.
        /// </summary>
        public static void init()
        {
            Debug.Log("[FirebaseInitialization] no Firebase SDK in this build");
        }
    }
}
