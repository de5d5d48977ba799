namespace Game.Quest
{
    /// <summary>
    /// Global flags of the player state ("flags"), set by quests; a flag is on when its value is 1.
    /// </summary>
    public enum GlobalFlags
    {
        achievements_lock,
        autobattle_pve_enabled,
        booster_screen_portrait_interactive,
        clan_join,
        defenders_screen_lock,
        enhance_lock,
        fatality,
        hero_tasks_lock,
        mandatory_tactics,
        not_free_skip_stamina,
        passive_abilities,
        pvp_tournaments_lock,
        quests_lock,
        rage,
        ships_enabled,
        shop_lock,
        skip_tutor,
        stamina_recharge,
        surrender_on,
        tactics,
        tech_tree_lock,
        top_panel,
        tutorial_finished
    }
}
