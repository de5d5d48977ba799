/*
 * Turns node-editor sequence files into CutsceneSequence objects whose shots are linked into
 * graphs. load takes a parsed NodeSequenceModel from the shared model cache, or parses the text
 * asset and caches it, then hands it to getSequences. getSequences converts in two passes: first
 * every node becomes an object through _convertersMap, stored at its node index, then _linkersMap
 * wires sequences to their shots and shots to their following shots. loadNamedSequences reads an
 * index file of relative paths and runs load on each listed file; loadSequences returns only the
 * resulting sequences.
 */
using System;
using System.Collections.Generic;
using System.IO;
using GraphEditor;
using GraphEditor.Auxiliary;
using Platform;
using Platform.Storage;
using Platform.NodeEditor;
using Platform.Storage;
using UnityEngine;

namespace Game.Sequences
{
	public class SequenceImporter : ISequenceImporter
	{
		private const string SequenceFolderName = "BattleScenes/Sequences";
		private const string SequenceIndexFileName = "index.txt";
		private const string LogTag = "SequenceImporter";

		/// <summary>
		/// One link taken from the model's flat link list: first is the even entry and second the
		/// odd entry after it. Both linkers find the target node through second.nodeIndex.
		/// </summary>
		private class LinkPair
		{
			public Link first;
			public Link second;

			public LinkPair() {}
			public LinkPair(Link first, Link second)
			{
				this.first = first;
				this.second = second;
			}
		}

		/// <summary>
		/// Shared state of one getSequences call: convertedNodes[i] holds the object made from
		/// model node i, or null when that node could not be converted.
		/// </summary>
		private class Context
		{
			public List<object> convertedNodes;
		}
		
		private delegate object ConverterDelegate(Context context, Node node, List<LinkPair> links);
		
		private IStorage _storage;
		private IResourceManager _resourceManager;
		private ILog _log;
		private bool _logLoadedFiles;

		private NodeFactory _nodeFactory;
		/// <summary>
		/// Both maps are keyed by Node.nodeType. A node type found in neither map gives a null
		/// entry in the first pass and is skipped in the second.
		/// </summary>
		private Dictionary<string, ConverterDelegate> _convertersMap;
		private Dictionary<string, ConverterDelegate> _linkersMap;
		
		public SequenceImporter (IStorage storage, ILog log, IResourceManager resourceManager)
		{
			_resourceManager = resourceManager;
			_storage = storage;
			_log = log;
			_nodeFactory = new NodeFactory();
			_convertersMap = new Dictionary<string, ConverterDelegate> {
				{"Sequence", createSequence},
				{"cutscene", createShot},
			};
			_linkersMap = new Dictionary<string, ConverterDelegate> {
				{"Sequence", linkSequence},
				{"cutscene", linkShotBase},
			};
		}

		public void setLoadedFilesLog(bool logLoadedFiles)
		{
			_logLoadedFiles = logLoadedFiles;
		}

		/// <summary>
		/// The parsed model is cached per file name, but getSequences builds new sequence and shot
		/// objects on every call, so two loads of one file do not share converted objects.
		/// </summary>
		public List<CutsceneSequence> load(string fileName, Dictionary<int, CutsceneSequence> nodeToSequence = null)
		{
			if(_logLoadedFiles)
				_log.Log(LogTag, fileName);
			NodeSequenceModel model = TheGame.ioc.getClass<INodeModelsCacheManager>().getCachedModel(fileName);
			if(model == null)
			{
				var textAsset = _resourceManager.getResource<TextAsset>(fileName);
				
				var modelPool = new NodeEditorModelFile(fileName, _nodeFactory, new Quest.QuestActionsDataFactory());
				model = modelPool.loadFromString(textAsset.text) as NodeSequenceModel;
				
				TheGame.ioc.getClass<INodeModelsCacheManager>().addNodeModel(fileName, model);
			}
			return getSequences(model, nodeToSequence);
		}

		/// <summary>
		/// Splits the index asset into lines, keeping blank ones. A null byte array makes it return
		/// null, which loadNamedSequences logs as an unreadable index.
		/// </summary>
		private List<string> loadIndex(string fileName)
		{
			List<string> lines = new List<string>();
			byte[] sequenceData = _resourceManager.getResource<TextAsset>(fileName).bytes;
			if (sequenceData == null)
			{
				// resource not found
				return null;
			}

			MemoryStream memStream = new MemoryStream(sequenceData);
			using (StreamReader reader = new StreamReader(memStream))
			{
				string line = reader.ReadLine();
				while (line != null)
				{
					lines.Add(line);
					line = reader.ReadLine();
				}
			}
			return lines;
		}

		/// <summary>
		/// Null or empty arguments fall back to BattleScenes/Sequences and index.txt. The file
		/// names are dropped and the sequences are kept in index order.
		/// </summary>
		public List<CutsceneSequence> loadSequences(string baseFolderPath = "", string indexFileName = "")
		{
			List<NamedCutsceneSequence> namedSequences = loadNamedSequences(String.IsNullOrEmpty(baseFolderPath) ? SequenceFolderName : baseFolderPath, String.IsNullOrEmpty(indexFileName) ? SequenceIndexFileName : indexFileName);
			List<CutsceneSequence> result = new List<CutsceneSequence>();

			for (int i = 0; i < namedSequences.Count; i++)
			{
				result.Add(namedSequences[i].sequence);
			}
			
			return result;
		}

		public List<NamedCutsceneSequence> loadNamedSequences(string baseFolderPath, string indexFileName)
		{
			string fullIndexFileName = FileUtility.appendToPath(baseFolderPath, indexFileName);
			List<string> sequencePathes = loadIndex(fullIndexFileName);
			if (sequencePathes == null)
			{
				_log.LogErrorFormat(LogTag, "Can't read an index file ({0})!", fullIndexFileName);
				return null;
			}
			
			List<NamedCutsceneSequence> result = new List<NamedCutsceneSequence>();
			foreach (string sequencePath in sequencePathes)
			{
				// Each index line is a path relative to the base folder, given without extension.
				// For the line "intro/a" the file read is appendToPath(base, "intro/a") followed
				// by ".json", while fileName keeps "intro/a".
				string sequenceFileName = String.Format("{0}.json", FileUtility.appendToPath(baseFolderPath, sequencePath));
				List<CutsceneSequence> sequences = load(sequenceFileName);
				if (sequences == null)
				{
					_log.LogErrorFormat(LogTag, "Can't read sequences from {0}!", sequenceFileName);
					continue;
				}

				for (int i = 0; i < sequences.Count; i++)
				{
					result.Add(new NamedCutsceneSequence
						{
							fileName = sequencePath,
							sequence = sequences[i]
						});
				}
			}

			return result;
		}

		/// <summary>
		/// model.links holds links as consecutive pairs at positions 2k and 2k+1. The entry
		/// compared with nodeIndex is the even one when selectByOutput is true and the odd one
		/// otherwise. Example: for links [a, b, c, d] with c.nodeIndex 3 and selectByOutput true,
		/// node 3 gets the single pair (c, d).
		/// </summary>
		private static List<LinkPair> getLinkPairs(NodeSequenceModel model, int nodeIndex, bool selectByOutput)
		{
			List<LinkPair> list = new List<LinkPair>();

			for (int i = 0; i < model.links.Count; i += 2)
			{
				int pos = i + (selectByOutput ? 0 : 1);
				Link link = model.links[pos];
				if (link.nodeIndex == nodeIndex)
				{
					list.Add(new LinkPair(model.links[i], model.links[i + 1]));
				}
			}

			return list;
		}

		/// <summary>
		/// Dispatches on node.nodeType and returns null for a type with no entry. The first pass
		/// treats that null as a failed node; the second pass ignores the return value.
		/// </summary>
		private object convertNode(Context context, Dictionary<string, ConverterDelegate> map, Node node, List<LinkPair> links)
		{
			if (map.ContainsKey(node.nodeType))
			{
				return map[node.nodeType](context, node, links);
			}
			
			return null;
		}

		/// <summary>
		/// Creates only the sequence object; its shots list is assigned later by linkSequence, once
		/// every node has an entry in convertedNodes.
		/// </summary>
		private object createSequence(Context context, Node node, List<LinkPair> links)
		{
			NodeSequence sequenceNode = node as NodeSequence;

			CutsceneSequence result = new CutsceneSequence(sequenceNode.sequence, sequenceNode.name);
			
			return result;
		}

		/// <summary>
		/// Builds the shot from the node's shot data. Its outgoing links are filled in later by
		/// linkShotBase.
		/// </summary>
		private object createShot(Context context, Node node, List<LinkPair> links)
		{
			NodeCutscene cutsceneNode = node as NodeCutscene;
			SequenceShot shot = new SequenceShot(cutsceneNode.shot);
			initShotBase(context, shot, links);
			
			return shot;
		}
		
		private object initShotBase(Context context, SequenceShotBase shot, List<LinkPair> links)
		{
			return shot;
		}

		/// <summary>
		/// Second-pass step for a sequence node. links[0].first.nodeIndex is this node's own index,
		/// because getLinkPairs selected the pairs by that end. The shots the links lead to become
		/// the sequence's shots list, in link order. With no links, the sequence's shots are left
		/// as they were.
		/// </summary>
		private object linkSequence(Context context, Node node, List<LinkPair> links)
		{
			if (links.Count == 0)
			{
				return null;
			}
			
			List<SequenceShotBase> shots = new List<SequenceShotBase>();
			CutsceneSequence sequence = (CutsceneSequence)context.convertedNodes[links[0].first.nodeIndex];
			
			foreach (LinkPair link in links)
			{
				shots.Add((SequenceShotBase)context.convertedNodes[link.second.nodeIndex]);
			}

			sequence.shots = shots;
			
			return null;
		}
		
		/// <summary>
		/// Groups the following shots by the socket name on each link's first end, creating a
		/// socket's list the first time it appears. Example: two links from socket "x" give
		/// baseShot.links["x"] two entries, in link order.
		/// </summary>
		private object linkShotBase(Context context, Node node, List<LinkPair> links)
		{
			foreach (LinkPair link in links)
			{
				SequenceShotBase baseShot = (SequenceShotBase)context.convertedNodes[link.first.nodeIndex];
				SequenceShotBase nextShot = (SequenceShotBase)context.convertedNodes[link.second.nodeIndex];

				string socket = link.first.socket;

				if (!baseShot.links.ContainsKey(socket))
				{
					baseShot.links.Add(socket, new List<SequenceShotBase>());
				}
				
				baseShot.links[socket].Add(nextShot);
			}
			
			return null;
		}
		
		/// <summary>
		/// Two passes are needed because a link can point to a node that comes later in
		/// model.nodes. Linking starts only once convertedNodes has an entry for every node index.
		/// </summary>
		public List<CutsceneSequence> getSequences(NodeSequenceModel model, Dictionary<int, CutsceneSequence> nodeToSequence = null)
		{
			Context context = new Context
			{
				convertedNodes = new List<object>(),
			};

			List<CutsceneSequence> result = new List<CutsceneSequence>();
			
			for (int i = 0; i < model.nodes.Count; ++i)
			{
				Node node = model.nodes[i];
				List<LinkPair> links = getLinkPairs(model, i, selectByOutput:true);
				
				object shot = convertNode(context, _convertersMap, node, links);
				if (shot == null)
				{
					// Failed nodes keep a null entry in convertedNodes, so list positions still
					// match node indices and later links point to the right nodes.
					_log.LogError("Error processing node '{0}'!\n", node.name);
					context.convertedNodes.Add(null);
					continue;
				}
				else
				{
					if (shot is CutsceneSequence)
					{
						CutsceneSequence cutsceneSequence = shot as CutsceneSequence;
						result.Add(cutsceneSequence);
						if (nodeToSequence != null)
						{
							// The map is keyed by node index; an existing entry for the same index
							// is overwritten.
							nodeToSequence[i] = shot as CutsceneSequence;	
						}
					}
				}
				
				context.convertedNodes.Add(shot);
			}

			for (int i = 0; i < model.nodes.Count; ++i)
			{
				Node node = model.nodes[i];
				List<LinkPair> links = getLinkPairs(model, i, selectByOutput:true);
				convertNode(context, _linkersMap, node, links);
			}
			
			return result;
		}
	}
}
