/*
 * Checks how stat events are serialized and sent, and how StatDataAggregator keeps per-group field
 * values. Proxies record the outgoing HTTP requests and swallow logging. The last test checks that
 * a daily time string resolves to its next occurrence.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Game.Stat;
using Xunit;
using FieldGroups = Game.Stat.StatFieldsName.FieldGroups;
using ILog = Platform.Log.ILog;

namespace Game.Tests
{
    public class StatTests
    {
        public class Http : DispatchProxy
        {
            public readonly List<AsyncHttpRequest> sent = new List<AsyncHttpRequest>();

            protected override object Invoke(MethodInfo method, object[] args)
            {
                // Every call on the client is taken to carry the request as its first argument;
                // nothing goes over the network.
                sent.Add((AsyncHttpRequest)args[0]);
                return null;
            }
        }

        public class Quiet : DispatchProxy
        {
            protected override object Invoke(MethodInfo method, object[] args)
            {
                return null;
            }
        }

        [Fact]
        public void eventGoesOutWithTypedNamesThenTheFieldsOfItsGroups()
        {
            var http = DispatchProxy.Create<IAsyncHttpClient, Http>();
            var log = DispatchProxy.Create<ILog, Quiet>();
            var aggregator = new StatDataAggregator(log);
            var level = 3;
            // The value is a function read at send time, so the body shows lvl as 4 even though
            // level was 3 here.
            aggregator.registerFieldValue(FieldGroups.Global, StatFieldsName.lvl, EventFieldType.ui8, () => level);
            aggregator.registerFieldValue(FieldGroups.Global, "is_vip/ui16", 0);
            // Registered in BattlePvE, so it is absent from an event sent with only the Global
            // group.
            aggregator.registerFieldValue(FieldGroups.BattlePvE, "battle_reason", EventFieldType.td, () => "pve");
            IStat stat = new Stat.Stat(http, log, aggregator);
            stat.setProject("Pirates");
            level = 4;

            stat.sendEvent(new StatEvent(StatEventType.hero_flow, new List<EventField>
            {
                new EventField("reason", EventFieldType.gd, "get_heroes_click"),
                new EventField("type", "taken")
            }), FieldGroups.Global);

            var request = ((Http)(object)http).sent.Single();
            Assert.Equal(AsyncHttpRequest.Method.POST, request.method);
            // Typed names get a /type suffix (lvl becomes lvl/ui8), and names registered already
            // suffixed are kept. The event's own fields come before the group fields, and the
            // expected body holds a single type key, which carries the event type.
            Assert.Equal("{\"project\":\"Pirates\",\"site\":\"MobileDevice\",\"type\":\"hero_flow\",\"reason/gd\":\"get_heroes_click\"," +
                         "\"lvl/ui8\":4,\"is_vip/ui16\":0,\"v\":2}", request.body);
        }

        [Fact]
        public void aggregatorGivesOneGroupAllGroupsOrNoneAfterRemoval()
        {
            var aggregator = new StatDataAggregator(DispatchProxy.Create<ILog, Quiet>());
            aggregator.registerFieldValue(FieldGroups.BattlePvP, "rival", EventFieldType.td16, () => "a");
            // A second registration under the same name and group replaces the first, so only b is
            // returned.
            aggregator.registerFieldValue(FieldGroups.BattlePvP, "rival", EventFieldType.td16, () => "b");
            aggregator.registerFieldValue(FieldGroups.Global, "uid/s", "42");

            Assert.Equal(new[] { "rival/td16=b" }, aggregator.getFields(FieldGroups.BattlePvP).Select(f => f.fieldName + "=" + f.value));
            // All gives the fields of every group: rival and uid/s.
            Assert.Equal(2, aggregator.getFields(FieldGroups.All).Count);
            aggregator.removeGroup(FieldGroups.BattlePvP);
            Assert.Empty(aggregator.getFields(FieldGroups.BattlePvP));
        }

        [Fact]
        public void stashTimeIsTheNextMomentOfTheDailyTime()
        {
            var morning = new System.DateTime(2020, 1, 1, 11, 0, 0);
            // From 11:00 the next 12:00 is on the same day; from 13:00 it is on the following day.
            Assert.Equal(new System.DateTime(2020, 1, 1, 12, 0, 0), Common.Utils.unixTimeStampToDateTime(Common.DateTimeHelper.parse("12:00", morning)));
            Assert.Equal(new System.DateTime(2020, 1, 2, 12, 0, 0), Common.Utils.unixTimeStampToDateTime(Common.DateTimeHelper.parse("12:00", morning.AddHours(2))));
        }
    }
}
