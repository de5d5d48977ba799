#if UNITY_EDITOR
using UnityEditor;
#endif
using UnityEngine;
using System;
using System.Collections.Generic;
using Game.Sequences;
using System.Linq;

[ExecuteInEditMode]
public class SequnceChecker : MonoBehaviour
{
	const string LogTag = "Sequence Checker";
	const string SequenceFolderName = @"BattleScenes/Sequences";
	const string SequenceIndexFileName = @"index";

	public SequenceLoader sequenceLoader;
	SequenceImporter _sequenceImporter;
	 
	bool _hasDamaged;

	readonly CutsceneSequenceCategory[] CatigoriesWithoutDamage = new CutsceneSequenceCategory[] {CutsceneSequenceCategory.End,
		   CutsceneSequenceCategory.Neutral,
           CutsceneSequenceCategory.Start };
	readonly SequenceType[] TypesWithoutDamage = new SequenceType[] {
		   SequenceType.Defend,
           SequenceType.None,
           SequenceType.Hit,
           SequenceType.Dodge
    };
	string _sequenceInfo;

	LazyInjection<IStorage> storage = new LazyInjection<IStorage>();
	LazyInjection<ILog> _log = new LazyInjection<ILog>();
	LazyInjection<Platform.IResourceManager> _resourceManager = new LazyInjection<Platform.IResourceManager>();

	void init()
	{
		_sequenceImporter = new SequenceImporter(storage.instance,_log.instance,_resourceManager.instance);
		_sequenceImporter.setLoadedFilesLog(false);
	}

	[ContextMenu("Check Shots")]

	void CheckSequence()
	{
		List<NamedCutsceneSequence> allSequences = getActualSequences();
		
	}

	public List<NamedCutsceneSequence> findSequences(string shotName)
	{
		List<NamedCutsceneSequence> allSequences = getActualSequences();
		List<NamedCutsceneSequence> result = new List<NamedCutsceneSequence>();
		for (int i = 0; i < allSequences.Count; i++)
		{
			foreach (var shot in allSequences[i].sequence.shots)
			{
				if (findShot(shot, shotName))
				{
					result.Add(allSequences[i]);
				}
			}
		}
		return result;
	}

	public List<NamedCutsceneSequence> getActualSequences()
	{
		init();
		return _sequenceImporter.loadNamedSequences(SequenceFolderName, SequenceIndexFileName);
	}


	bool findShot(SequenceShotBase shot,string shotToFindName)
	{
		bool result = false;

		foreach (var item in shot.links)
		{
			for (int i = 0; i < item.Value.Count; i++)
			{
				result = findShot(item.Value[i], shotToFindName);
				if (result)
				{
					return result;
				}
			}
		}

		return shot.shotPath.Contains(shotToFindName);
	}
	void logErrorFormat(string error, params string[] args)
	{
		Debug.LogErrorFormat(error +"\n"+ _sequenceInfo, args);
	}
	void logWarningFormat(string error, params string[] args)
	{
		Debug.LogWarningFormat(error +"\n"+ _sequenceInfo, args);
	}

	void checkSequenceQTE(CutsceneSequence sequence)
	{
		if (sequence == null)
		{
			return;
		}

		SequencePlayer player = GetComponent<SequencePlayer>();
		player.playSequence(sequence);
	}
}
