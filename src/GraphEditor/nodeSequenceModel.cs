/*
 * Serializable editor document holding settings plus the nodes and the links between them. links
 * stores each connection as two consecutive entries, start then end, each naming a node index.
 * linksMeta has one entry per pair, at index pair start / 2. The edit methods remove each pair
 * together with its meta entry and renumber node indexes, so the three lists stay aligned.
 */
using System.Collections.Generic;
using Data;

namespace GraphEditor
{
	[System.Serializable]
	public class NodeSequenceModel : System.ICloneable
	{
		public const string DocumentUniversal = "universal";
		public const string DocumentMission = "mission";
		public const string DocumentCutsceneSequence = "cutsceneSequence";
		public const string DocumentQuest = "quest";

		public string documentType = string.Empty;
		public string documentName = string.Empty;
		public bool isEncounter = true;
		public string initial_quest;
		public List<Loot> rewards = new List<Loot>();
		public List<QuestRequirements> reqs = new List<QuestRequirements>();
		public bool isAutoStart = true;
		public bool isAutoComplete = true;
		public List<QuestStartDateTime> start = new List<QuestStartDateTime>();
		public List<string> questTags = new List<string>();
		public int autobattle_price;
		public Position2D scrollPosition;
		public int version;
		public List<NodeLinkMeta> linksMeta = new List<NodeLinkMeta>();
		public List<Link> links = new List<Link>();
		public List<Node> nodes = new List<Node>();
		public bool isShowed;
		public string region;
		public string picture;
		public string series;
		public bool disabled;
		public int priority;
		public int start_duration;
		public int duration;
		public int resurrected_cooldown;
		public string stop;

		public NodeSequenceModel()
		{
		}

		/// <summary>
		/// id must be the even index of a pair's first entry: for id 4 this removes links[4],
		/// links[5] and linksMeta[2]. Negative or out-of-range ids do nothing.
		/// </summary>
		public void breakLink(int id)
		{
			if (id < 0 || links.Count <= id)
				return;

			links.RemoveAt(id);
			links.RemoveAt(id);

			var linkIndex = id/2;
			linksMeta.RemoveAt(linkIndex);
		}

		private bool isLinkConnectedToNode(int linkIndex, int nodeIndex)
		{
			var link0 = links[linkIndex];
			var link1 = links[linkIndex + 1];

			return nodeIndex == link0.nodeIndex || nodeIndex == link1.nodeIndex;
		}

		/// <summary>
		/// With linkEnd false this tests the pair's start entry at linkIndex; with true it tests
		/// the end entry at linkIndex + 1.
		/// </summary>
		public bool IsLinkConnectedToNode(int linkIndex, int nodeIndex, bool linkEnd)
		{
			var link = links[linkIndex + (linkEnd ? 1 : 0)];
			return nodeIndex == link.nodeIndex;
		}

		/// <summary>
		/// Links are broken before the node is removed. Node indexes above the removed one then
		/// drop by one, so after node 2 is removed a link to node 5 points to 4.
		/// </summary>
		public void removeNode(int nodeIndex)
		{
			breakAllLinks(nodeIndex);
			nodes.RemoveAt(nodeIndex);
			for (int i = 0; i < links.Count; ++i)
			{
				if (links[i].nodeIndex > nodeIndex)
					links[i].nodeIndex--;
			}
		}

		/// <summary>
		/// After a removal the index stays put, because the next pair slides into its place; only
		/// pairs that don't match advance it by 2.
		/// </summary>
		private void breakAllLinks(int nodeIndex)
		{
			var index = 0;
			while (index < links.Count)
			{
				if (isLinkConnectedToNode(index, nodeIndex))
				{
					links.RemoveAt(index);
					links.RemoveAt(index);
					var linkIndex = index / 2;
					linksMeta.RemoveAt(linkIndex);
				}
				else
				{
					index += 2;
				}
			}
		}

		/// <summary>
		/// Copies only the name, type, version, nodes, links and meta; other settings keep their
		/// defaults. nodes and linksMeta become new lists of the same elements, while links is
		/// rebuilt from cloned Link items.
		/// </summary>
		public virtual object Clone()
		{
			NodeSequenceModel newSequenceModel = new NodeSequenceModel()
			{
				documentName = documentName,
				documentType = documentType,
				version = version,
				nodes = new List<Node>(this.nodes),
				links = new List<Link>(this.links),
				linksMeta = new List<NodeLinkMeta>(this.linksMeta)
			};

			newSequenceModel.links = new List<Link>();
			foreach (Link item in links) {
				newSequenceModel.links.Add((Link) item.Clone());
			}

			return newSequenceModel;
		}
	}
}
