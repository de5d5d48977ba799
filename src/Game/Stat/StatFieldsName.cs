namespace Game.Stat
{
    /// <summary>
    /// Names of the fields the stat data aggregator collects, and the groups it keeps them in.
    /// </summary>
    public static class StatFieldsName
    {
        /// <summary>
        /// Global comes first, so an unset group (e.g. new FieldGroups[1]) means Global. All stands
        /// for the fields of every group.
        /// </summary>
        public enum FieldGroups
        {
            Global,
            CommonInfo,
            account,
            additional_fields,
            chat,
            shop,
            group_performance,
            BattlePvE,
            BattlePvP,
            BattlePvPBuiding,
            BattlePvPShip,
            BattleClanWar,
            BattleHeroStamina,
            All
        }

        public const string environment = "environment";
        public const string device = "device";
        public const string os_version = "os_version";
        public const string uid = "uid";
        public const string lvl = "lvl";
        public const string heroes = "heroes";
        public const string power_total = "power_total";
        public const string power_current = "power_current";
        public const string pvp_rating = "pvp_rating";
        public const string daily_01 = "daily_01";
        public const string daily_02 = "daily_02";
        public const string daily_03 = "daily_03";
        public const string daily_04 = "daily_04";
        public const string daily_05 = "daily_05";
        public const string resting_heroes = "resting_heroes";
    }

    /// <summary>
    /// Full field names ("name/type") for the start-up steps of InitStatHelper.
    /// </summary>
    public static class StatFieldName
    {
        public const string files_count = "files_count/ui32";
    }
}
