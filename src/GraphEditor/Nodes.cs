/*
 * Three node types. NodeSequence wraps a whole CutsceneSequence, NodeDocumentMission holds mission
 * settings, and NodeDocumentQuest holds quest settings with rewards, requirements, start times and
 * tags. Each one sets nodeType to its NodeProduct name in both constructors and clones through its
 * copying constructor. NodeDocumentQuest's parameterless constructor turns its auto-start and
 * auto-complete defaults into tags, while its copying constructor copies flags and tags as they
 * are.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GraphEditor
{
    /// <summary>
    /// Node, have inside another sequence.
    /// </summary>
    [NodeProduct("Sequence")]
    public class NodeSequence : Node
    {
        public const string NodeType = "Sequence";

        public CutsceneSequence sequence = new CutsceneSequence();

        public NodeSequence() : base()
        {
            nodeType = NodeType;
        }

        public NodeSequence(NodeSequence nodeSequence)
            : base(nodeSequence)
        {
            nodeType = NodeType;
            // Builds a new CutsceneSequence from the source's instead of sharing it.
            sequence = new CutsceneSequence(nodeSequence.sequence, string.Empty);
        }

        public override object Clone()
        {
            return new NodeSequence(this);
        }
    }

    [NodeProduct("documentMission")]
    public class NodeDocumentMission : Node
    {
        public const string NodeType = "documentMission";
        public string initial_quest;
        public bool isEncounter;
        public int version;
        public int autobattle_price;
        
        public NodeDocumentMission() : base()
        {
            nodeType = NodeType;
        }
        
        public NodeDocumentMission(NodeDocumentMission node)
            : base(node)
        {
            nodeType = NodeType;
            isEncounter = node.isEncounter;
            initial_quest = node.initial_quest;
            autobattle_price = node.autobattle_price;
            version = node.version;
        }

        public override object Clone()
        {
            return new NodeDocumentMission(this);
        }
    }

    [NodeProduct("documentQuest")]
    public class NodeDocumentQuest : Node
    {
        public const string NodeType = "documentQuest";
        /// <summary>
        /// Both flags default to true, but the parameterless constructor moves them into questTags
        /// and clears them; isShowed defaults to false.
        /// </summary>
        public bool isAutoStart = true;
        public bool isAutoComplete = true;

        public int version;
        public bool isShowed;
        public List<Loot> rewards = new List<Loot>();
        public List<QuestRequirements> reqs = new List<QuestRequirements>();
        public string regionName;
        public string picture;
        public string series;
        public bool disabled;
        public List<QuestStartDateTime> start = new List<QuestStartDateTime>();
        public List<string> questTags = new List<string>();
        public int priority;
        public int start_duration;
        public int duration;
        public int resurrected_cooldown;
        public string stop;

        /// <summary>
        /// Field initializers run before this body, so the checks see isAutoStart and
        /// isAutoComplete as true, isShowed as false and questTags as empty. For a new quest,
        /// questTags ends up holding autostart then autocomplete, as the enum names' strings, and
        /// both flags end false; interface_show is not added.
        /// </summary>
        public NodeDocumentQuest() : base()
        {
            nodeType = NodeType;
            if (isAutoStart)
            {
                // The tag is added only once; if it is already present, the flag stays true.
                if (!questTags.Contains(Game.Quest.QuestTags.autostart.ToString()))
                {
                    questTags.Add(Game.Quest.QuestTags.autostart.ToString());
                    isAutoStart = false;
                }
            }

            if (isAutoComplete)
            {
                if (!questTags.Contains(Game.Quest.QuestTags.autocomplete.ToString()))
                {
                    questTags.Add(Game.Quest.QuestTags.autocomplete.ToString());
                    isAutoComplete = false;
                }
            }

            // Skipped for a new quest, since isShowed starts false.
            if (isShowed)
            {
                if (!questTags.Contains(Game.Quest.QuestTags.interface_show.ToString()))
                {
                    questTags.Add(Game.Quest.QuestTags.interface_show.ToString());
                    isShowed = false;
                }
            }
        }
        /// <summary>
        /// Runs base(node), not the parameterless constructor, so no tag migration happens and the
        /// copy keeps the source's flags and tags exactly.
        /// </summary>
        public NodeDocumentQuest(NodeDocumentQuest node)
            : base(node)
        {
            nodeType = NodeType;
            isShowed = node.isShowed;
            // Each list is rebuilt with new entries through copying constructors, so rewards,
            // requirements and start times are not shared with the source; every source list must
            // be non-null.
            rewards = new List<Loot>();
            foreach (Loot loot in node.rewards)
                rewards.Add(new Loot(loot));
            reqs = new List<QuestRequirements>();
            foreach (var req in node.reqs)
                reqs.Add(new QuestRequirements(req));
            isAutoStart = node.isAutoStart;
            isAutoComplete = node.isAutoComplete;
            start = new List<QuestStartDateTime>();
            foreach (var st in node.start)
                start.Add(new QuestStartDateTime(st));
            questTags = new List<string>();
            foreach (var tag in node.questTags)
                questTags.Add(tag);
            // The remaining scalar and string fields are copied one for one.
            start_duration = node.start_duration;
            duration = node.duration;
            resurrected_cooldown = node.resurrected_cooldown;
            stop = node.stop;
            disabled = node.disabled;
            regionName = node.regionName;
            priority = node.priority;
            version = node.version;
            picture = node.picture;
            series = node.series;
        }

        public override object Clone()
        {
            return new NodeDocumentQuest(this);
        }
    }
}
