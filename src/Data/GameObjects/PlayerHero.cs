/*
 * A player's hero: its GOHero plus experience, stamina timing and status, with a helper that
 * writes an enhance level as text.
 */
using Data.GameObjects;

namespace Data.GameObjects
{
    public class PlayerHero : GOMissionHero
    {
        public GOHero goHero;

        public int exp;

        public int stamina;

        public long stamina_timestamp;

        public long stamina_left;

        public GOHeroStatus status;

        /// <summary>
        /// Appends one "I" per level, so 3 gives "III"; 0 or a negative value gives an empty
        /// string.
        /// </summary>
        public string getEnhanceLevelString(int enhance)
        {
            string returnLevelString = string.Empty;
            for (int i = 0; i < enhance; i++)
            {
                returnLevelString += "I";
            }

            return returnLevelString;
        }
    }
}
