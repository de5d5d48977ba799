/*
 * Runs one quest node through QuestController and checks that its condition action picks the right
 * branch. The quest data, log, dispatcher, game model and player state are DispatchProxy objects
 * that answer by method name. The IoC container is swapped for the test and restored in finally.
 * The game model keeps the controller's onExecuteQuest handler, so invoking it starts node n1's
 * init phase, and the hand_remove events and questNodeComplete call it causes are recorded.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Core;
using Data.GameObjects;
using Game.Quest;
using Platform;
using Platform.Log;
using Platform.Storage;
using Xunit;

namespace Game.Tests
{
    [Collection("engine loop")]
    public class QuestTests
    {
        /// <summary>
        /// Node n1: a condition on quest_other whose true branch is actions 1-2 and false branch 3.
        /// </summary>
        private const string QuestsJson = @"{""objects"":{""quest_test"":{""nodes"":{""n1"":{""blockInput"":true,""init"":{""client"":[
            {""actionId"":""a0"",""actionDataName"":""active_quest_condition"",""actionData"":[""quest_other"",1,3]},
            {""actionId"":""a1"",""actionDataName"":""hide_hand"",""actionData"":""hand_1""},
            {""actionId"":""a2"",""actionDataName"":""hide_hand"",""actionData"":""hand_2""},
            {""actionId"":""a3"",""actionDataName"":""hide_hand"",""actionData"":""hand_3""}]}}}}}}";

        /// <summary>
        /// Stands in for an interface, answering each call by the method's name.
        /// </summary>
        public class Fake<T> : DispatchProxy
        {
            private Func<string, object[], object> _handler;

            public static T create(Func<string, object[], object> handler)
            {
                // The proxy is created first and its handler set afterwards, since Create takes no
                // arguments.
                object proxy = Create<T, Fake<T>>();
                ((Fake<T>)proxy)._handler = handler;
                return (T)proxy;
            }

            protected override object Invoke(MethodInfo method, object[] args)
            {
                return _handler(method.Name, args);
            }
        }

        private class Given<T> : IClassFactory<T> where T : class
        {
            public T value;
            public object create() { return value; }
        }

        [Theory]
        [InlineData(true, "hand_1,hand_2")]
        [InlineData(false, "hand_3")]
        public void aNodeRunsItsConditionsBranchToNodeComplete(bool otherQuestActive, string handsRemoved)
        {
            var log = Fake<ILog>.create((name, args) => null);
            var hands = new List<string>();
            var dispatcher = Fake<IEventDispatcher>.create((name, args) =>
            {
                if (name == "executeEvent" && (string)args[0] == "hand_remove") hands.Add((string)args[1]);
                return null;
            });
            var player = new GOPlayer();
            // quest_other is active only in the first case, which is what the condition at a0
            // tests.
            if (otherQuestActive) player.quests.current["quest_other"] = new GOPlayerQuest { status = QuestStatus.active };
            Action<string, string, string> executeQuest = null;
            var completed = new List<string>();
            var gameModel = Fake<IGameModel>.create((name, args) =>
            {
                // Subscribing to onExecuteQuest reaches the proxy as add_onExecuteQuest, which
                // keeps the handler so the test can fire it.
                if (name == "add_onExecuteQuest") executeQuest += (Action<string, string, string>)args[0];
                if (name == "questNodeComplete") completed.Add(string.Join(",", args));
                // getGlobalFlag returns a bool, so it needs a boxed false; null cannot become a
                // value-type result.
                return name == "getGlobalFlag" ? (object)false : null;
            });
            // Every storage call returns the parsed quest JSON, whatever is asked.
            var storage = Fake<ISimpleDiskStorage>.create((name, args) => new JsonToDictionary().parse(QuestsJson));

            var previous = TheGame.ioc;
            try
            {
                TheGame.ioc = new IoC();
                TheGame.ioc.register<ILog>(new Given<ILog> { value = log });
                TheGame.ioc.register<IEventDispatcher>(new Given<IEventDispatcher> { value = dispatcher });
                TheGame.ioc.register<IPlayerState>(new Given<IPlayerState> { value = Fake<IPlayerState>.create((name, args) => player) });
                var controller = new QuestController(log, new QuestLibrary(log, storage), gameModel, null, null, dispatcher, null);
                controller.init(new QuestActionsFactory());

                // By now the controller has subscribed, so executeQuest holds its handler; a null
                // delegate here would throw.
                executeQuest("quest_test", "n1", QuestController.InitPhaseState);

                Assert.Equal(handsRemoved, string.Join(",", hands));
                // Either branch ends with the node reported complete once, with True as its third
                // argument.
                Assert.Equal(new[] { "quest_test,n1,True" }, completed);
            }
            finally
            {
                TheGame.ioc = previous;
            }
        }
    }
}
