/// <summary>
/// The part a hero plays in a battle step or a cutscene.
/// </summary>
public enum HeroRole
{
    Attacker,
    Defender,
    Dead
}

/// <summary>
/// The action a cutscene sequence shows.
/// </summary>
public enum SequenceType
{
    None,
    AttackPlayer,
    AttackEnemy,
    Hit,
    Defend,
    DefendDeath,
    FreeAttack,
    FreeDefend,
    FreeDefendDeath,
    FreeHitPerson,
    FreeHitPig,
    Poison,
    PoisonDefend,
    PoisonDeath,
    PoisonDefendDeath,
    Stun,
    StunDefend,
    Dodge,
    DodgeDefend,
    Special,
    SpecialDefend,
    DamageCauseFailure,
    DamageCauseFailurePve,
    Fatality,
    AlliesPresent,
    EnemyPresent
}

/// <summary>
/// The battle moment a cutscene sequence belongs to.
/// </summary>
public enum CutsceneSequenceCategory
{
    Start,
    Neutral,
    Consequence,
    Selector,
    PhaseEnd,
    PhaseEndEnemiesDead,
    End,
    EndLoop
}
