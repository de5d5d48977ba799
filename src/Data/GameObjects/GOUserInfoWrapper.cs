/*
 * Holds a user record under its id: the wrapper pairs the id string with a GOUserInfo of plain
 * profile fields, including a nested clan info object, and has no logic of its own.
 */
namespace Data.GameObjects
{
    public class GOUserInfoWrapper
    {
        public string id;
        public GOUserInfo data;
    }

    public class GOUserInfo
    {
        public string name;

        public bool locked;

        public string avatar;

        public int power;

        public int rating;

        public ProfileStatus status;

        public long last_online;

        public int level;

        public Clan.GOClanInfo clan;

        public bool isBusy;
    }
}
