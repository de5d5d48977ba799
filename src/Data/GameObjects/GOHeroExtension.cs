namespace Data.GameObjects
{
    /// <summary>
    /// Level is compared first; EnhanceLevel decides only when the levels are equal.
    /// </summary>
    public static class GOHeroExtension
    {
        /// <returns>positive if hero1 is better, negative if hero2 is better, 0 if equal</returns>
        public static int compareIsBetter(this GOHero hero1, GOHero hero2)
        {
            var res = hero1.Level.CompareTo(hero2.Level);
            if (res != 0)
            {
                return res;
            }
            
            res = hero1.EnhanceLevel.CompareTo(hero2.EnhanceLevel);
            return res;
        }
    }
}
