/*
 * Completes a StatEvent and fans it out to the backends. Missing project and site get defaults,
 * and an event still lacking project, site or type is logged as an error and dropped. The fields
 * of each requested group are appended, then a version field, and the event goes to every backend
 * in array order; the constructor builds that array with one PrileRix instance.
 */
using System.Collections.Generic;
using Common;

namespace Game.Stat
{
    public class Stat : IStat
    {
        public enum StatBackendType
        {
            PrileRix
        }
        
        private const string LogTag = "Stat";
        private const string DefaultProjectName = "PiratesDEV";
        private const string Site = "MobileDevice";
        
        private ILog _log;
        private IStatDataAggregator _statDataAggregator;
        
        private StatBackend[] _backends;
        private string _project;
        
        public Stat(IAsyncHttpClient httpClient, ILog log, IStatDataAggregator statDataAggregator)
        {
            _log = log;
            _backends = new StatBackend[]
            {
                new PrileRix(httpClient, log)
            };
            _statDataAggregator = statDataAggregator;
            _project = DefaultProjectName;
        }

        public void setProject(string projectName)
        {
            _project = projectName;
        }
        
        public void sendEvent(StatEvent statEvent, params StatFieldsName.FieldGroups[] statGroups)
        {
            // A null or empty project takes the value last given to setProject, which starts as
            // DefaultProjectName; calling setProject with an empty string therefore makes every
            // event without its own project fail the check below.
            statEvent.project = string.IsNullOrEmpty(statEvent.project) ? _project : statEvent.project;
            statEvent.site = string.IsNullOrEmpty(statEvent.site) ? Site : statEvent.site;
            
            if (string.IsNullOrEmpty(statEvent.project) || string.IsNullOrEmpty(statEvent.site) || 
                string.IsNullOrEmpty(statEvent.type))
            {
                _log.LogError(LogTag, "Project, site and type must be defined");
                return;
            }
            
            for (var i = 0; i < statGroups.Length; i++)
            {
                statEvent.customFields.AddRange(_statDataAggregator.getFields(statGroups[i]));
            }
            // customFields is changed in place, so sending the same StatEvent object twice carries
            // this field and the group fields twice.
            statEvent.customFields.Add(new EventField("v", null, 2));
            
            for (var i = 0; i < _backends.Length; i++)
            {
                _backends[i].sendEvent(statEvent);
            }
        }
    }
}
