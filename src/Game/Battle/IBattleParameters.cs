/*
 * Wrapper that exposes a single BattleParametersData object.
 */
using Data.GameObjects;
using Game.Battle;
using Game.Battle.Generator;
using Game.Quest;

namespace Game.Battle
{
    public interface IBattleParameters
    {
        BattleParametersData parameters { get; }
    }
}
