/*
 * Flattens a StatEvent into one JSON object and hands it to the base backend's sendEvent together
 * with a target URL. The keys project, site and type are written first. The URL is the statUrl of
 * the selected server configuration, or the built-in constant when that is null.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using Common;

namespace Game.Stat
{
    public class PrileRix : StatBackend
    {
        private const string URL = "https://stat.example/event";
        
        public PrileRix(IAsyncHttpClient httpClient, ILog log) : base (httpClient, log, Stat.StatBackendType.PrileRix)
        {
            
        }
        
        protected override void _sendEvent(StatEvent statEvent)
        {
            var statData = new Dictionary<string, object>();
            statData.Add("project", statEvent.project);
            statData.Add("site", statEvent.site);
            statData.Add("type", statEvent.type);
            for (var i = 0; i < statEvent.customFields.Count; i++)
            {
                var eventField = statEvent.customFields[i];
                // A custom field whose name is already present is skipped, so the first occurrence
                // wins and a field named project, site or type is dropped.
                if (!statData.ContainsKey(eventField.fieldName))
                {
                    statData.Add(eventField.fieldName, eventField.value);
                }
            }
            
            var request = JsonMapper.ToJson(statData);
            var settings = TheGame.ioc.getClass<Core.ISettings>();
            sendEvent(settings.serverConfigurations.configurations[settings.serverConfigurationName].statUrl ?? URL, request);
        }
    }
}
