/// <summary>
/// The battle scene's arena; All marks a sequence that fits every arena.
/// </summary>
public enum BattleArena
{
    All,
    Intro,
    Beach,
    Ship
}
