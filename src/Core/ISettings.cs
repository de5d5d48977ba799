/*
 * Settings access contract. It exposes local, service and server settings, the selected server
 * configuration with its name and URL, extra server URLs, the scene map and loading labels, and it
 * can merge a diff dictionary and read a typed settings file.
 */
using System.Collections.Generic;
using Data.Settings;

namespace Core
{
    public interface ISettings
    {
        string serverConfigurationName { get; set; }

        LocalSettings localSettings { get; }
        ServiceSettings serviceSettings { get; }
        PiratesServerSettings serverConfigurations { get; }
        PiratesServerSettings.Configuration serverConfiguration { get; set; }
        string serverURL { get; set; }
        string[] additionalServersUrl { get; set; }
        PiratesServerSettings getServerSettings();
        PiratesServerSettings.Configuration getFirstConfiguration();
        SceneMap sceneMap { get; }
        Dictionary<string, string> loadingLabels { get; }

        void mergeSettings(Dictionary<string, object> diff);

        /// <summary>
        /// The class and new() constraints let an implementation create a default T.
        /// </summary>
        T readSettings<T>(string fileName) where T : class, new();
    }
}
