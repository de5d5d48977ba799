using Data.Battle;

namespace Core.Extensions
{
    public static class DamageExtensions
    {
        /// <summary>
        /// applyMod for an ability's own modifier, recorded as a plain modifier part.
        /// </summary>
        public static void applyMod(this Damage damage, string name, float mod)
        {
            damage.applyMod(name, mod, DamageType.Mod);
        }
    }
}
