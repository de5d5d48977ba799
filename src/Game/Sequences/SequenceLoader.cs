/*
 * Instantiates cutscene shot prefabs under this object and keeps one instance per shot path,
 * together with a reference count. loadSequence walks a sequence's shots and every shot reachable
 * through their links, calling loadShot for each. A new path is loaded synchronously through
 * IResourceManager, parented here and hidden; a path that is already loaded only gains a count.
 * removeShot lowers the count and destroys the instance at zero, while the two removeAll methods
 * destroy instances and clear all tracking regardless of counts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CinemaDirector;
using Platform;
using UnityEngine;

namespace Game.Sequences
{
	/// <summary>
	/// ExecuteInEditMode makes OnEnable run in the editor as well, so shots can be loaded and
	/// removed outside play mode. That is why the removal code switches to DestroyImmediate when
	/// the application is not playing.
	/// </summary>
	[ExecuteInEditMode]
	public class SequenceLoader : MonoBehaviour, ISequenceLoader
	{
		private const string ShotFolderPath = "BattleScenes/Shots";

		public class LoadedShotInfo
		{
			public Cutscene cutscene;
			public int linksCount;
		}
		
		/// <summary>
		/// _shotsToLoad counts requests for paths whose load has started but not finished;
		/// _loadedShots holds the finished ones. Each entry moves from the first map to the second,
		/// carrying its count into linksCount.
		/// </summary>
		private Dictionary<string, int> _shotsToLoad = new Dictionary<string, int>();
		private Dictionary<string, LoadedShotInfo> _loadedShots = new Dictionary<string, LoadedShotInfo>();

		/// <summary>
		/// Raised whenever _shotsToLoad is empty after a load or a repeat request. Because loading
		/// is synchronous, that happens once per loadShot call.
		/// </summary>
		public event Action onLoadComplete;
		private IResourceManager _resourceManager;
		
		private void OnEnable()
		{
			_resourceManager = TheGame.ioc.getClass<IResourceManager>();
		}

		private void OnDestroy()
		{
			_resourceManager = null;
		}

		public void loadSequence(CutsceneSequence sequence)
		{
			List<SequenceShotBase> shots = sequence.shots;
			for (int i = 0; i < shots.Count; ++i)
			{
				loadShots(shots[i]);
			}
		}

		/// <summary>
		/// A shot reached along two different link paths is requested once per path, so its count
		/// becomes 2.
		/// </summary>
		private void loadShots(SequenceShotBase shot)
		{
			if (shot == null)
			{
				return;
			}

			loadShot(shot.shotPath);

			foreach (KeyValuePair<string,List<SequenceShotBase>> pair in shot.links)
			{
				for (int i = 0; i < pair.Value.Count; ++i)
				{
					loadShots(pair.Value[i]);
				}
			}
		}
		
		/// <summary>
		/// Example: three calls for path p create one instance. The first call sets its count to 1
		/// from _shotsToLoad, and the next two raise it to 2 and then 3 through the loaded branch,
		/// so removeShot must run three times before the instance is destroyed.
		/// </summary>
		public void loadShot(string shotPath)
		{
			if (_loadedShots.ContainsKey(shotPath))
			{
				_loadedShots[shotPath].linksCount ++;
				shotLoaded(shotPath);
				return;
			}
			
			if (_shotsToLoad.ContainsKey(shotPath))
			{
				_shotsToLoad[shotPath] ++;
				return;
			}
			
			_shotsToLoad.Add(shotPath, 1);
			
			loadShotSync(shotPath);
		}
		
		private IEnumerator loadShotAsync(string shotPath)
		{
			ResourceRequest request = Resources.LoadAsync<GameObject>(string.Format("{0}/{1}", ShotFolderPath, shotPath));

			yield return request;
			
			prepareNewShot(request.asset, shotPath);
		}
		
		private void loadShotSync(string shotPath)
		{
			UnityEngine.Object shot = _resourceManager.getResource<UnityEngine.Object>(String.Format("{0}/{1}", ShotFolderPath, shotPath));
			prepareNewShot(shot, shotPath);
		}

		/// <summary>
		/// Instantiates a copy of the asset; the copy, not the asset, is what gets parented, hidden
		/// and tracked.
		/// </summary>
		private bool prepareNewShot(UnityEngine.Object shot, string shotPath)
		{
			var go = UnityEngine.Object.Instantiate(shot) as GameObject;	
			return prepareNewShot(go, shotPath);
		}
		
		/// <summary>
		/// shotPath must already be in _shotsToLoad, because its count is read from there; loadShot
		/// adds it before loading.
		/// </summary>
		private bool prepareNewShot(GameObject loadedShot, string shotPath)
		{
			
			Cutscene loadedCutscene = loadedShot.GetComponent<Cutscene>();
			prepareCutscene(loadedCutscene);

			LoadedShotInfo info = new LoadedShotInfo
				{
					cutscene = loadedCutscene,
					linksCount = _shotsToLoad[shotPath]
				};

			_loadedShots.Add(shotPath, info);
			_shotsToLoad.Remove(shotPath);
			
			shotLoaded(shotPath);
			// Hides the shot in every mode; the deactivation in prepareCutscene covers edit mode
			// only.
			loadedShot.SetActive(false);

			return true;
		}

		/// <summary>
		/// Returns null for a path that is not in _loadedShots.
		/// </summary>
		private LoadedShotInfo getShotInfo(string shotPath)
		{
			LoadedShotInfo loadedShotInfo = new LoadedShotInfo();
			_loadedShots.TryGetValue(shotPath, out loadedShotInfo);
			
			return loadedShotInfo == null ? null : loadedShotInfo;
		}

		public Cutscene[] getLoadedShots()
		{
			LoadedShotInfo[] loadedShots = new LoadedShotInfo[_loadedShots.Values.Count];
			_loadedShots.Values.CopyTo(loadedShots, 0);
			Cutscene[] result = Array.ConvertAll<LoadedShotInfo, Cutscene>(loadedShots, (LoadedShotInfo shotInfo) => shotInfo.cutscene);
			return result;
		}

		/// <summary>
		/// Returns the loader's own dictionary, so any change the caller makes alters its counts
		/// and tracking.
		/// </summary>
		public Dictionary<string, LoadedShotInfo> getLoadedShotsInfo()
		{
			return _loadedShots;
		}

		public Cutscene getShot(string shotPath)
		{
			LoadedShotInfo loadedShotInfo = getShotInfo(shotPath);
			return loadedShotInfo == null ? null : loadedShotInfo.cutscene;
		}

		/// <summary>
		/// Places the shot at this object's origin, and in edit mode also hides it at once.
		/// </summary>
		private void prepareCutscene(Cutscene cutscene)
		{			
			cutscene.transform.SetParent(transform);
			if (!Application.isPlaying)
				cutscene.gameObject.SetActive(false);
			cutscene.transform.localPosition = Vector3.zero;
		}
		
		private void shotLoaded(string shotPath)
		{
			_shotsToLoad.Remove(shotPath);
			if (_shotsToLoad.Count == 0)
			{
				if (onLoadComplete != null)
				{
					onLoadComplete();
				}
			}
		}

		/// <summary>
		/// Unknown paths and instances that are already destroyed are ignored. When the count
		/// reaches zero, the object is destroyed (with DestroyImmediate outside play mode, where
		/// Unity's deferred Destroy is not allowed) and the path is forgotten. Otherwise the
		/// instance is only hidden.
		/// </summary>
		public void removeShot(string path)
		{
			LoadedShotInfo info = getShotInfo(path);
			if (info == null || info.cutscene == null)
			{
				return;
			}
			
			info.linksCount --;
			
			if (info.linksCount == 0)
			{
				if (Application.isPlaying)
					UnityEngine.Object.DestroyObject(info.cutscene.gameObject);
				else
					UnityEngine.Object.DestroyImmediate(info.cutscene.gameObject);
				this._loadedShots.Remove(path);
			}
			else
			{
				info.cutscene.gameObject.SetActive(false);
			}
		}
		
		/// <summary>
		/// Walks children from last to first because DestroyImmediate removes a child at once,
		/// which would shift the indices still to be visited. Only children with BattleCutscene are
		/// destroyed, then all tracking is cleared whatever the counts.
		/// </summary>
		public void removeAllShotsWithGameObjects()
		{
			for (int i = transform.childCount - 1; i >= 0; --i)
			{
				Transform child = transform.GetChild(i);
				if(child.GetComponent<BattleCutscene>() != null)
				{
					DestroyImmediate (child.gameObject);
				}
			}
			_loadedShots.Clear();
		}

		/// <summary>
		/// Destroys every tracked instance regardless of its count; _shotsToLoad is left unchanged.
		/// </summary>
		public void removeAllShots()
		{
			foreach (var pair in _loadedShots)
			{
				var shotGo = pair.Value.cutscene.gameObject;
				if (Application.isPlaying)
					Destroy(shotGo);
				else
					DestroyImmediate(shotGo);
			}
			
			_loadedShots.Clear();
		}
	}
}
