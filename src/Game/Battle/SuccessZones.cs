namespace Game.Battle
{
    /// <summary>
    /// One success zone of a gesture in battle_parameters.json.
    /// </summary>
    public class SuccessZones
    {
    }
}
