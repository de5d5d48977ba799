/*
 * Extension helpers for PlayerHero: a shallow copy, upgrade and maximum-level checks against an
 * IHeroesLibrary, status checks combined into isEffective, stamina timing against IServerTime, and
 * level progress. A separate class adds a battle check for tournament users.
 */
using Data.GameObjects;
using Game;
using Server;

namespace Data.GameObjects
{
    public static class PlayerHeroExtension
    {
        /// <summary>
        /// Shallow copy: goHero is the same GOHero object, so a change made through either copy
        /// shows in both.
        /// </summary>
        public static PlayerHero copy(this PlayerHero hero)
        {
            return new PlayerHero()
            {
                id = hero.id,
                l = hero.l,
                exp = hero.exp,
                goHero = hero.goHero,
                stamina = hero.stamina,
                stamina_timestamp = hero.stamina_timestamp,
                stamina_left = hero.stamina_left,
                enhancement = hero.enhancement,
                status = hero.status,
                gear_level = hero.gear_level,
                gear = hero.gear
            };
        }

        /// <summary>
        /// Compares the player's exp with goHero.ExpToLevelUp. For example, 520 against 1500 - 1000
        /// = 500 is upgradable unless l has reached the library maximum.
        /// </summary>
        public static bool isUpgradable(this PlayerHero playerHero, IHeroesLibrary heroesLibrary)
        {
            return !playerHero.isMaximumLevel(heroesLibrary) && playerHero.exp >= playerHero.goHero.ExpToLevelUp;
        }

        public static bool isMaximumLevel(this PlayerHero playerHero, IHeroesLibrary heroesLibrary)
        {
            return playerHero.l >= heroesLibrary.maximumHeroLevel;
        }

        public static bool isEffective(this PlayerHero hero)
        {
            // A null hero is not effective, and each status check below also returns false for
            // null.
            return hero != null && !hero.isLocked() && !hero.isRecovering() && !hero.isOnDuty();
        }

        public static bool isLocked(this PlayerHero hero)
        {
            return hero != null && hero.status == GOHeroStatus.open;
        }

        public static bool isRecovering(this PlayerHero hero)
        {
            return hero != null && hero.status == GOHeroStatus.recovery;
        }

        public static bool isOnDuty(this PlayerHero hero)
        {
            return hero != null && hero.status == GOHeroStatus.on_duty;
        }

        public static long timeUntilNextStamina(this PlayerHero hero, IServerTime serverTime)
        {
            // Becomes negative once the timestamp has passed.
            return hero.stamina_timestamp - serverTime.nowTimestamp;
        }

        public static float levelProgressNormalized(this PlayerHero hero)
        {
            // Float division without clamping: 250 of 500 gives 0.5, exp above the need gives more
            // than 1, and an ExpToLevelUp of 0 gives infinity or NaN.
            return hero.exp / (float)hero.goHero.ExpToLevelUp;
        }
    }
}

namespace Data.GameObjects
{
    public static class OtherExtensions
	{
		public static bool inBattle(this Data.GameObjects.Tournament.GOTournamentUser user)
		{
			return user.on_battle == 1;
		}
	}

}
