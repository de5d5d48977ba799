/*
 * String keys for named abilities, kept as constants so every comparison against ability data uses
 * one spelling.
 */
namespace Data.GameObjects
{
    public static class AbilityName
    {
        public const string FactionDamageBonus = "faction_damage_bonus";
        public const string InitiativeBuff = "initiative_buff";
        public const string InitiativeDebuff = "initiative_debuff";
        /// <summary>
        /// DodgeAura holds the key block_aura, so the constant's name and its string differ.
        /// </summary>
        public const string DodgeAura = "block_aura";
        /// <summary>
        /// CritConstant holds faction_crit; names and strings also differ for FreeAttackAOE and
        /// InitialRage.
        /// </summary>
        public const string CritConstant = "faction_crit";
        public const string CritAura = "crit_aura";
        public const string BonusCritDamage = "bonus_crit_damage";
        public const string FreeAttackAOE = "aoe_free_attack";
        public const string Berserk = "berserk";
        public const string InitialRage = "init_rage";
    }
}
