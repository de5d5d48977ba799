/*
 * Two reflection-driven factories. QuestActionsDataFactory registers data classes marked with
 * ActionDataAttribute and builds editor descriptions for them. QuestActionsFactory registers
 * classes marked with ActionAttribute and creates them by name, filling constructor arguments from
 * the IoC container.
 */
using System.Collections.Generic;
using System;
using System.Reflection;
using Common;

namespace Game.Quest
{

    public class QuestActionsDataFactory : BasicFactory<BaseActionData>
    {
        public Dictionary<string, ActionDescription> actionsDescriptions { get; private set; }

        public QuestActionsDataFactory() 
        {
            registerTypesByAttribute<ActionDataAttribute>(typeof(MissionStartedTriggerData));

            actionsDescriptions = new Dictionary<string, ActionDescription>();
            // Each registered name maps to its attribute's outputName and tooltip; types without
            // the attribute are skipped.
            foreach (var rt in _registeredTypes)
            {
                var atts = rt.Value.GetCustomAttributes(typeof(ActionDataAttribute), false);
                if (atts.Length == 0)
                {
                    continue;
                }
                var att = atts[0] as ActionDataAttribute;

                ActionDescription actionDesc = new ActionDescription(att.outputName, att.tooltip);
                actionsDescriptions.Add(rt.Key, actionDesc);
            }
        }
    }

    public class QuestActionsFactory : BasicFactory<BaseAction>
    {
        public QuestActionsFactory()
        {
            registerTypesByAttribute<ActionAttribute>(typeof(MissionStartedTrigger));
        }

        public override BaseAction create(string typeName)
        {
            if (!_registeredTypes.ContainsKey(typeName))
            {
                // Unknown names return null rather than throwing.
                return null;
            }

            Type type = _registeredTypes[typeName];
            // Uses the first public constructor. Example: CounterTrigger's three parameters are
            // resolved as ILog, IEventDispatcher and IPlayerState from TheGame.ioc.
            ConstructorInfo cInfo = type.GetConstructors()[0];
            ParameterInfo[] paramsInfo = cInfo.GetParameters();
            List<object> parameters = new List<object>();
            for (int i = 0; i < paramsInfo.Length; i++)
            {
                parameters.Add(TheGame.ioc.getClass(paramsInfo[i].ParameterType, false));
            }

            object action = Activator.CreateInstance(type, parameters.ToArray());
            // A created object that is not a BaseAction comes back as null.
            return action as BaseAction;
        }
    }

}
