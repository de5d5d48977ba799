/*
 * Supplies the user id from the platform: getUserId asks IPlatformStuff for the device identifier
 * on each call and returns it as is, while the constructor only stores the settings, platform and
 * authentication dependencies.
 */
using Core;
using Platform;
using Platform.SocialStuff;

namespace Game
{
    public class UserIdentification : IUserIdentification
    {
        private readonly ISettings _settings;
        private readonly IPlatformStuff _platformStuff;
        private IAuthenticationProvider _socialAuthentication;

        public UserIdentification(ISettings settings, IPlatformStuff platformStuff, IAuthenticationProvider socialAuthentication)
        {
            _settings = settings;
            _platformStuff = platformStuff;
            _socialAuthentication = socialAuthentication;
        }

        public string getUserId()
        {
            var id = _platformStuff.getDeviceId();

            return id;
        }

    }

}
