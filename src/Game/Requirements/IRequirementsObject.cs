namespace Game.Requirements
{
    /// <summary>
    /// A dictionary object that opens by requirements, such as a quest template.
    /// </summary>
    public interface IRequirementsObject
    {
    }
}
