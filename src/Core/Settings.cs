/*
 * Loads game settings objects from text files through storage and a JSON parser and keeps each one
 * in a backing field. Each getter passes its field and a deferred reader to
 * Common.Utils.singleInstance, so the file is read only when that delegate is invoked. The
 * selected server configuration, the server URL and the extra URLs are plain properties set from
 * outside. mergeSettings applies a JSON diff to the local settings, the selected configuration and
 * the scene map.
 */
using Core;
using Data.Settings;
using Platform;
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using Common;

namespace Core
{

	public class Settings : ISettings 
	{
		//---------------------
		// constants
		//---------------------
		public const string LocalSettingsPath="Settings/LocalSettings";
		public const string ServiceSettingsPath="Settings/ServiceSettings";
		public const string ServerSettingsPath="Settings/PiratesServerSettings";
		public const string SceneMapPath = "Settings/SceneMap";
		public const string LoadingLabelsPath = "Settings/LoadingLabels";
		//---------------------
		// attrs
		//---------------------

		private LocalSettings _localSettings;
		private ServiceSettings _serviceSettings;
		private PiratesServerSettings _serverConfigurations;

		private SceneMap _sceneMap;
		private LoadingLabels _loadingLabels;

		private IStorage _storage;
		private Platform.Json.IJsonParser _parser;
		
		private IJsonToDictionary _jsonToDictionary;

		public Settings(IStorage storage, IJsonToDictionary jsonToDictionary, Platform.Json.IJsonParser parser)
		{
			_storage = storage;
			_jsonToDictionary = jsonToDictionary;
			_parser = parser;
		}

		public string serverConfigurationName
		{
			get{ return serverConfigurations.current; }
			set{ serverConfigurations.current = value; }
		}

		//---------------------
		// behaviour
		//---------------------
		public LocalSettings localSettings
		{
			// readSettingsCurried builds a closure instead of reading now, so building the
			// argument for singleInstance does not read the file by itself.
			get{ return Common.Utils.singleInstance(ref _localSettings, readSettingsCurried<LocalSettings>(LocalSettingsPath) ); }
		}
		
		public ServiceSettings serviceSettings
		{
			get{ return Common.Utils.singleInstance(ref _serviceSettings, readSettingsCurried<ServiceSettings>(ServiceSettingsPath) ); }
		}

		public PiratesServerSettings serverConfigurations
		{
			get { return Common.Utils.singleInstance(ref _serverConfigurations, readSettingsCurried<PiratesServerSettings>(ServerSettingsPath)); }
		}

		public PiratesServerSettings.Configuration serverConfiguration { get; set; }
		public string serverURL { get; set; }
		public string[] additionalServersUrl { get; set; }

		public PiratesServerSettings getServerSettings()
		{
			return serverConfigurations;
		}

		/// <summary>
		/// Takes the first value of the configurations dictionary and throws if it is empty.
		/// </summary>
		public PiratesServerSettings.Configuration getFirstConfiguration()
		{
			return serverConfigurations.configurations.Values.First();
		}

		public SceneMap sceneMap
		{
			get { return Common.Utils.singleInstance(ref _sceneMap, readSettingsCurried<SceneMap>(SceneMapPath)); }
		}

		public Dictionary<string, string> loadingLabels
		{
			// Dereferences items directly, so if the labels file gives null the getter throws.
			get { LoadingLabels labelsSettings = Common.Utils.singleInstance(ref _loadingLabels, readSettingsCurried<LoadingLabels>(LoadingLabelsPath));
				return labelsSettings.items; }
		}

		/// <summary>
		/// Built fresh on each read, so it holds the current objects, and reading it can trigger
		/// loading of localSettings and sceneMap. The "PiratesServerSettings" key holds the
		/// selected serverConfiguration, which may still be null, not the whole
		/// serverConfigurations.
		/// </summary>
		private Dictionary<string, object> _rootElements   // For MegreObeject purpose
		{
			get { return new Dictionary<string, object>
				{
					{"LocalSettings", localSettings},
					{"PiratesServerSettings", serverConfiguration},
					{"SceneMap", sceneMap}
				}; }
		}

		public T readSettings<T>(string fileName) where T:class, new()
		{
			string data = _storage.readText(fileName);
			
			// Missing or empty text returns null without calling the parser.
			if (string.IsNullOrEmpty(data)) {
				return null;
			}
			
			return _parser.deserialize<T>(data);
		}

		public void mergeSettings(string fileName)
		{
			string data = _storage.readText(fileName);

			// Unlike readSettings, this passes the text to the parser without checking it for null
			// or empty first.
			Dictionary<string, object> diff = _jsonToDictionary.parse(data);
			mergeSettings(diff);
		}
		
		public void mergeSettings(Dictionary<string, object> diff)
		{
			Dictionary<string, object> updateRoot = _rootElements;
			// The diff is applied to the objects referenced by the root dictionary, so a key
			// absent from _rootElements has nothing to merge into.
			MergeObject.mergeDictionary(updateRoot, diff, MergeObject.MergeCommand.Merge);
		}

		Func<T> readSettingsCurried<T>(string fileName) where T:class, new()
		{
			return () => readSettings<T>(fileName);
		}

		class LoadingLabels
		{
			public Dictionary<string, string> items;
		}
	}
}
