/*
 * Maps a Buff's type to the localization key and folder used to display it. The three hero stat
 * types use their own keys under hero/stat, and gold and prem map to cashback keys. Every other
 * type is looked up under dialog/hover.
 */
using Data.GameObjects;

namespace Game.TechTree
{
    public static class BuffExtentions
    {
        public static string getBuffLocalizationID(this Buff buff)
        {
            switch (buff.type)
            {
                case "hero_crit":
                    return "BaseCritChance";
                case "hero_hp":
                    return "BaseMaxHealth";
                case "hero_dmg":
                    return "BaseDamage";
                case "battle_point":
                    return "battle_points";
                case "gold":
                    return "cashback_silver";
                case "prem":
                    return "cashback_gold";
                default:
                    // A type without a mapping is looked up under its own name.
                    return buff.type;
            }
        }

        public static string getBuffLocalizationFolderID(this Buff buff)
        {
            switch (buff.type)
            {
                case "hero_crit":
                case "hero_hp":
                case "hero_dmg":
                    return "hero/stat";
                default:
                    return "dialog/hover";
            }
        }

    }
}
