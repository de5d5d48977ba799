/*
 * Answers commands from the remote side by inspecting and changing the running game: it lists
 * transforms and objects of a named type, reports and clears storage, returns selected game data,
 * and loads or unloads scenes, assets and garbage. Each handler is marked with
 * ServerMessageHandler naming its command, and replies go back through the base class's makeReply
 * or makeErrorReply and put. The resume, scene, asset and garbage commands send no reply.
 */
using Core;
using Platform;
using Platform.Storage;
using UnityEngine;
using System;
using System.Collections.Generic;
using Common;
using UnityEngine.SceneManagement;

namespace Server
{
	public class RemoteStatePirates : RemoteState
	{
		const string LogTag = "RemoteState";

		private IResourceManager _resourceManager;
		private Game.IGameModel _gameModel;
		private IAssetsCatalogue _assetsCatalogue;
		private IWritableStorage _storage;
		private IServer _server;
		private IEventDispatcher _dispatcher;
		private IJsonToDictionary _jsonParser;

		public RemoteStatePirates(ITimer timer, IScheduler scheduler, IHomeThreadHelper homeThread,
		                          IPlatformStuff platformStuff, ILog log, IJsonToDictionary jsonParser,
		                          IResourceManager resourceManager, Game.IGameModel gameModel, IAssetsCatalogue assetsCatalogue,
		                          IWritableStorage storage, IServer server, IEventDispatcher dispatcher)
			: base (timer, scheduler, homeThread, platformStuff, log, jsonParser)
		{
			_resourceManager = resourceManager;
			_gameModel = gameModel;
			_assetsCatalogue = assetsCatalogue;
			_storage = storage;
			_server = server;
			_dispatcher = dispatcher;
			_jsonParser = jsonParser;
		}

		/// <summary>
		/// Names from the previous getObjectsOfType call, whatever type it asked for; used to
		/// attach a diff.
		/// </summary>
		private List<string> _lastObjectNames;

		[ServerMessageHandler("getGameObjects")]
		public void onGetGameObjects(Dictionary<string, object> data)
		{
			// FindObjectsOfTypeAll also returns inactive objects and ones outside any scene, so
			// the list can be longer than the visible hierarchy.
			Transform[] allTransforms = Resources.FindObjectsOfTypeAll<Transform>();

			var items = new List<TransformTreeItem>();

			foreach (var transform in allTransforms)
			{
				// Every id gets an "id" prefix: a root's parent becomes "id#", and a child of
				// instance 120 gets parent "id120".
				var parent = transform.parent == null ? "#" : transform.parent.GetInstanceID().ToString ();

				var item = new TransformTreeItem
				{
					text = transform.name,
					id = "id" + transform.GetInstanceID (),
					parent = "id" + parent
				};

				items.Add (item);
			}

			var reply = makeReply(data, new Dictionary<string, object> { {"items", items } } );

			put(reply);
		}

		class TransformTreeItem
		{
			public string id;
			public string parent;
			public string text;
		}

		[ServerMessageHandler("getObjectsOfType")]
		public void onGetObjectsOfType(Dictionary<string, object> data)
		{
			string typeName;
			if (!ObjectUtils.tryGetValue(data, "type", out typeName))
			{
				put(makeErrorReply(data, "Missing parameter: type"));
				return;
			}

			var type = typeByName(typeName);
			if (type == null)
			{
				put(makeErrorReply(data, "Unknown type: " + typeName));
				return;
			}

			var allObjects = Resources.FindObjectsOfTypeAll(type);
			var names = new List<string>();
			foreach (var obj in allObjects)
				names.Add(obj.name);

			var reply = makeReply(data, new Dictionary<string, object> { { "items", names } });

			// The first call has no previous list, so its reply carries only items.
			if (_lastObjectNames != null)
			{
				reply.Add("diff", names.diff(_lastObjectNames));
			}
			_lastObjectNames = names;

			put(reply);
		}

		/// <summary>
		/// Returns the first loaded assembly's type with that full name, or null; names need their
		/// namespace, such as UnityEngine.Camera.
		/// </summary>
		static Type typeByName(String typeName)
		{
			foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				var type = assembly.GetType(typeName);
				if (type != null)
				{
					return type;
				}
			}
			return null;
		}

		[ServerMessageHandler("updateStorage")]
		public void onUpdateStorage(Dictionary<string, object> data)
		{
			var dataPathStorage = FileUtility.appendToPath(Application.persistentDataPath, "data");
			var dataStorageSize = _storage.directorySize(dataPathStorage);

			// Reports the size of the data folder under persistentDataPath and the space held by
			// Unity's cache.
			var reply = makeReply(data, new Dictionary<string, object>
			{
				{"state", new Dictionary<string, object>
					{
						{"data", dataStorageSize },
						{"cache", Caching.spaceOccupied }
					}}
			});

			put(reply);
		}

		[ServerMessageHandler("cleanStorage")]
		public void onCleanStorage(Dictionary<string, object> data)
		{
			if (!data.ContainsKey("storage"))
			{
				var errorReply = makeErrorReply(data, "cleanStorage: missing 'storage' parameter!");
				put(errorReply);
				return;
			}

			var storageName = (string) data["storage"];
			// The data folder is recreated empty after removal; an unknown storage name changes
			// nothing but still gets the state reply below.
			switch (storageName)
			{
				case "data":
					string dataPathStorage = FileUtility.appendToPath(Application.persistentDataPath, "data");
					_storage.removeDirectory(dataPathStorage);
					_storage.createDirectory(dataPathStorage);
					break;
				case "cache":
					Caching.CleanCache();
					break;
			}

			// Reuses the request, so the reply's cmd is re_cleanStorage.
			onUpdateStorage(data);
		}

		[ServerMessageHandler("getRemoteObject")]
		public void onGetRemoteObject(Dictionary<string, object> data)
		{
			if (!data.ContainsKey("objectName"))
			{
				var errorReply = makeErrorReply(data, "getRemoteObject: missing 'objectName' parameter!");
				put(errorReply);
				return;
			}
			var objectName = (string) data["objectName"];
			switch (objectName)
			{
				case "bundles":
					var r1 = makeReply(data, new Dictionary<string, object>
					{
						{"name", objectName},
						{"value", _resourceManager.getBundleNames()}
					});
					put(r1);
					break;
				case "user":
					var r2 = makeReply(data, new Dictionary<string, object>
					{
						{"name", objectName},
						{"value", _gameModel.player}
					});
					put(r2);
					break;
				case "assets_catalogue":
					var r3 = makeReply(data, new Dictionary<string, object>
					{
						{"name", objectName},
						{"value", _assetsCatalogue.catalogue}
					});
					put(r3);
					break;
				case "indexed_assets":
					var r4 = makeReply(data, new Dictionary<string, object>
					{
						{"name", objectName},
						{"value", _resourceManager.getAllAssetNames()}
					});
					put(r4);
					break;
				default:
					var errorReply = makeErrorReply(data, "getRemoteObject: object not found!");
					put(errorReply);
					break;
			}
		}

		[ServerMessageHandler("emulateResume")]
		public void onEmulateResume(Dictionary<string, object> data)
		{
			// Requires that the registered IGameController be a GameController, or the cast
			// throws.
			var gameController = (Game.GameController)TheGame.ioc.getClass<Game.IGameController>();
			gameController.restoreConnectionAfterResume();
		}

		[ServerMessageHandler("loadScene")]
		public void onLoadScene(Dictionary<string, object> data)
		{
			// The request must contain scene; without it the lookup throws.
			var sceneToLoad = data["scene"].ToString();
			SceneManager.LoadScene(sceneToLoad);
		}

		[ServerMessageHandler("unloadScene")]
		public void onUnloadScene(Dictionary<string, object> data)
		{
			var sceneToUnload = data["scene"].ToString();
			SceneManager.UnloadScene(sceneToUnload);
		}

		[ServerMessageHandler("unloadUnusedAssets")]
		public void onUnloadUnusedAssets(Dictionary<string, object> data)
		{
			Resources.UnloadUnusedAssets();
		}

		[ServerMessageHandler("gcCollect")]
		public void onGcCollect(Dictionary<string, object> data)
		{
			GC.Collect();
		}
	}
}
