/*
 * Reads a node-graph document from a JSON file into a NodeSequenceModel, building each node
 * through the injected node factory and, for action nodes, their nested action through the actions
 * factory. load() checks that the file exists, then asks the shared INodeModelsCacheManager. Only
 * on a miss does it read and parse the file and store the result under the same file name, so
 * later loads of that path return the same model instance. loadFromString does the parsing and can
 * be used without the file or the cache. It fills defaults for a few missing keys and pads link
 * metadata so each link has an entry.
 */
using System;
using System.IO;
using System.Collections.Generic;
using Common;
using Data;
using Game.Quest;
using Platform;
using UnityEngine;

namespace GraphEditor.Auxiliary
{
    public class NodeEditorModelFile
    {
        /// <summary>
        /// Suffix for the files this class reads; the class itself never appends or checks it, so
        /// fileName is passed in whole.
        /// </summary>
        public const string FileExtension = ".sequence.json";

        BasicFactory<Node> _nodeFactory;
        QuestActionsDataFactory _actionsFactory;

        public NodeEditorModelFile(string fileName, BasicFactory<Node> nodeFactory, QuestActionsDataFactory actionsFactory)
        {
            this.fileName = fileName;
            _nodeFactory = nodeFactory;
            _actionsFactory = actionsFactory;
        }

        public string fileName { get; set; }

        public NodeSequenceModel createModel(string documentType = "")
        {
            NodeSequenceModel model = new NodeSequenceModel();
            model.documentType = documentType;
            return model;
        }

        public NodeSequenceModel load()
        {
            // Returns null for a missing file before the cache is consulted, so a cached entry for
            // a deleted file is not handed out.
            if (!File.Exists(fileName)) return null;

            // The cache is resolved on every call. A hit returns the stored instance itself, so
            // edits made to a loaded model are seen by every later load of the same path until the
            // cache is cleared.
            var cache = TheGame.ioc.getClass<INodeModelsCacheManager>(false);
            NodeSequenceModel model = cache.getCachedModel(fileName);
            if (model != null)
            {
                return model;
            }

            string jsonString = File.ReadAllText(fileName);
            model = loadFromString(jsonString);

            // Only reached after a cache miss, which keeps the Dictionary.Add inside addNodeModel
            // from seeing a duplicate key.
            cache.addNodeModel(fileName, model);
            return model;
        }

        public NodeSequenceModel loadFromString(string jsonString)
        {
            JsonToDictionary parser = new JsonToDictionary();
            Dictionary<string, object> jsonD = parser.parse(jsonString, false);

            // Starts with an empty documentType; the value from the JSON, or the "mission"
            // fallback, is set further down.
            NodeSequenceModel model = createModel(string.Empty);

            // When the key is absent, the model's list stays as NodeSequenceModel created it.
            if (jsonD.ContainsKey("links"))
                MergeObject.mergeList(model.links, jsonD["links"] as List<object>, MergeObject.MergeCommand.Set);

            if (jsonD.ContainsKey("linksMeta"))
                MergeObject.mergeList(model.linksMeta, jsonD["linksMeta"] as List<object>, MergeObject.MergeCommand.Set);

            if (jsonD.ContainsKey("nodes"))
            {
                List<object> nodes = jsonD["nodes"] as List<object>;
                foreach (object nodeJsonObj in nodes)
                {
                    Dictionary<string, object> nodeJson = nodeJsonObj as Dictionary<string, object>;
                    // Entries without a nodeType are skipped silently, since the factory needs
                    // that string to pick the Node class.
                    if (!nodeJson.ContainsKey("nodeType"))
                        continue;
                        
                    Node node = _nodeFactory.create((string)nodeJson["nodeType"]);
                    // mergeQuestAction reads actionType from the node after this merge, so the
                    // merge has to come first.
                    MergeObject.mergeObject(node, nodeJson, MergeObject.MergeCommand.Merge);
                    // Only the literal "action" type gets its nested action object built;
                    // "special_action" and every other type skip this step.
                    if (((string)nodeJson["nodeType"]) == "action")
                        mergeQuestAction(node, nodeJson);
                    model.nodes.Add(node);
                }
            }
            if (jsonD.ContainsKey("documentName"))
                model.documentName = (string)jsonD["documentName"];
            if (jsonD.ContainsKey("documentType"))
                model.documentType = (string)jsonD["documentType"];
            else
                model.documentType = "mission"; //migration, old model can still start working
            if (jsonD.ContainsKey("isEncounter"))
                model.isEncounter = (bool)jsonD["isEncounter"];
            else
                model.isEncounter = false;
            // initial_quest, isAutoStart, isAutoComplete, start_duration, duration,
            // resurrected_cooldown and stop keep the NodeSequenceModel defaults when their keys
            // are absent. documentType, isEncounter, version and scrollPosition are instead set
            // explicitly either way.
            if (jsonD.ContainsKey("initial_quest"))
                model.initial_quest = (string)jsonD["initial_quest"];
            if (jsonD.ContainsKey("version"))
                model.version = (int)jsonD["version"];
            else
                model.version = 0;

            if (jsonD.ContainsKey("scrollPosition"))
            {
                Dictionary<string, object> posd = jsonD["scrollPosition"] as Dictionary<string, object>;
                // x and y go through ToString and float.Parse, so any numeric type the parser
                // boxed is accepted, unlike the direct casts used for the int fields.
                model.scrollPosition = new Position2D(float.Parse(posd["x"].ToString()), float.Parse(posd["y"].ToString()));
            }
            else
                model.scrollPosition = null;

            if (jsonD.ContainsKey("rewards"))
                MergeObject.mergeList(model.rewards, jsonD["rewards"] as List<object>, MergeObject.MergeCommand.Set);

            if (jsonD.ContainsKey("reqs"))
                MergeObject.mergeList(model.reqs, jsonD["reqs"] as List<object>, MergeObject.MergeCommand.Set);

            if (jsonD.ContainsKey("isAutoStart"))
                model.isAutoStart = (bool)jsonD["isAutoStart"];

            if (jsonD.ContainsKey("isAutoComplete"))
                model.isAutoComplete = (bool)jsonD["isAutoComplete"];

            if (jsonD.ContainsKey("start"))
                MergeObject.mergeList(model.start, jsonD["start"] as List<object>, MergeObject.MergeCommand.Set);

            if (jsonD.ContainsKey("start_duration"))
                model.start_duration = (int)jsonD["start_duration"];

            if (jsonD.ContainsKey("duration"))
                model.duration = (int)jsonD["duration"];

			if (jsonD.ContainsKey("resurrected_cooldown"))
                model.resurrected_cooldown = (int)jsonD["resurrected_cooldown"];

            if (jsonD.ContainsKey("stop"))
                model.stop = jsonD["stop"] as string;
            if (jsonD.ContainsKey("questTags"))
            {
                List<object> questTags = jsonD["questTags"] as List<object>;
                // Items that are not strings become null entries; a questTags value that is not a
                // list sets questTags to null.
                model.questTags = questTags != null ? questTags.ConvertAll(t => t as string) : null;
            }

            // Check model for consistency
            int linksCount = model.links.Count / 2;
            // links holds two entries per link, so the link count is half its length, and
            // linksMeta is padded with default NodeLinkMeta objects up to that count. For example,
            // 6 link entries and 1 meta give 3 links and add 2 metas; surplus metas are left in
            // place.
            if (linksCount > model.linksMeta.Count)
            {
                for (int i = model.linksMeta.Count; i < linksCount; ++i)
                {
                    model.linksMeta.Add(new NodeLinkMeta());
                }
            }

            return model;
        }
        
        /// <summary>
        /// Assumes node is a NodeAction, with actionType choosing the action class. When the
        /// factory returns null, the nested "action" object is ignored and action stays null.
        /// </summary>
        private void mergeQuestAction(Node node, Dictionary<string, object> nodeJson)
        {
            NodeAction nodeAction = node as NodeAction;
            nodeAction.action = _actionsFactory.create(nodeAction.actionType);
            if (nodeAction.action != null)
            {
                MergeObject.mergeObject(nodeAction.action, nodeJson["action"] as Dictionary<string, object>, MergeObject.MergeCommand.Merge);
            }
        }
    }
}
