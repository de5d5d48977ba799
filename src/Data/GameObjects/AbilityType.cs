/*
 * Kinds of ability a hero can have, from active and passive to several attack variants.
 */
namespace Data.GameObjects
{
	public enum AbilityType
	{
		Active,
		Passive,
		Faction,
		Attack,
		FreeAttack,
		AddMaleAttack,
		Special
	}
}
