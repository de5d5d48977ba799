/*
 * Flags summarising which kinds of reward a recompense holds; because this is a struct, every flag
 * starts false.
 */
namespace Game.Auxiliary
{
    public struct RecompenseInfo
    {
        public bool isEmpty;
        public bool hasCurrency;
        public bool hasClaimable;
        public bool hasExperience;
        public bool hasInventory;
        public bool hasHeroExperience;
        public bool hasStash;
        public bool hasRating;
        public bool hasMinus;
    }
}
