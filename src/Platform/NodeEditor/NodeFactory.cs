/*
 * Maps the nodeType strings stored in sequence JSON to the GraphEditor node classes that
 * NodeEditorModelFile creates through BasicFactory.create.
 */
using Common;

namespace Platform.NodeEditor
{
    public class NodeFactory : BasicFactory<GraphEditor.Node>
    {
        public NodeFactory()
        {
            registerType("documentMission", typeof(GraphEditor.NodeDocumentMission));
            registerType("documentQuest", typeof(GraphEditor.NodeDocumentQuest));
            registerType("Sequence", typeof(GraphEditor.NodeSequence));
            registerType("cutscene", typeof(GraphEditor.NodeCutscene));
            registerType("battle", typeof(GraphEditor.NodeBattle));
            registerType("chest", typeof(GraphEditor.NodeChest));
            registerType("multi_chest", typeof(GraphEditor.NodeMultiChest));
            registerType("npc", typeof(GraphEditor.NodeNPC));
            registerType("final", typeof(GraphEditor.NodeFinal));            
            registerType("submission", typeof(GraphEditor.NodeSubmission));            
            registerType("encounter", typeof(GraphEditor.NodeEncounter));            
            registerType("phase", typeof(GraphEditor.NodePhase));
            // This key must match the "action" literal that loadFromString checks before building
            // a nested action, and the NodeAction cast in mergeQuestAction relies on this mapping.
            registerType("action", typeof(GraphEditor.NodeAction));
            registerType("special_action", typeof(GraphEditor.NodeSpecialAction));
            registerType("and", typeof(GraphEditor.NodeAnd));
            registerType("include", typeof(GraphEditor.NodeSequenceInclude));
            registerType("start_include", typeof(GraphEditor.NodeStartSequenceInclude));
            registerType("comment", typeof(GraphEditor.NodeComment));
        }
    }
}
