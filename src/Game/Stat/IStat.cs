namespace Game.Stat
{
    public interface IStat
    {
        void setProject(string projectName);

        /// <summary>
        /// Sends the event with the fields the aggregator holds for each of the given groups.
        /// </summary>
        void sendEvent(StatEvent statEvent, params StatFieldsName.FieldGroups[] statGroups);
    }
}
