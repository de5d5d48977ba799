/*
 * Plain holder for the signed-in user's id, display name and alias.
 */
namespace Platform.SocialStuff {
    public class SocialUser {
        public string id;
        public string userName;
        public string alias;
    }
}
