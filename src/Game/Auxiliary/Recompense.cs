/*
 * Names each kind of reward amount; none sits at -1, so gold starts counting from 0.
 */
namespace Game.Auxiliary
{
    public enum Recompense
    {
        none = -1,
        gold,
        premium,
        vip_points,
        exp,
        hero_exp,
        inventory,
        battle_points,
        autobattle_points,

        clan_points,
        clan_rating,
        tech_points
    }
}
