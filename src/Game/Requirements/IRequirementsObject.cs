namespace Game.Requirements
{
    /// <summary>
    /// A dictionary object that carries requirements (a quest template, for one).
    /// </summary>
    public interface IRequirementsObject
    {
    }
}
