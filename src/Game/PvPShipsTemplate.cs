namespace Game
{
    /// <summary>
    /// A tier of PvP ships from the dictionary: the ship model it shows and how long a group lasts (seconds).
    /// </summary>
    public class PvPShipsTemplate
    {
        public string ship_type;
        public int duration;
    }
}
