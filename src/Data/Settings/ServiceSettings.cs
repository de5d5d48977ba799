/*
 * Three external service keys held as plain strings, with no logic.
 */
namespace Data.Settings
{
    public class ServiceSettings
    {
        public string appsflyerDevKey;
        public string appsflyerAppleAppId;
        public string googlePublicKey;
    }
}
