/*
 * Checks that GameScheduler runs tasks by the time it reads from an injected platform clock. A
 * proxy answers the platform's time getters with a settable field, so the test moves time by hand
 * and drives the scheduler with explicit ticks.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Platform;
using Xunit;

namespace Game.Tests
{
    public class SchedulerTests
    {
        public class Clock : DispatchProxy
        {
            public DateTime now = new DateTime(2020, 1, 1);

            protected override object Invoke(MethodInfo method, object[] args)
            {
                // Both time getters give the same value and every other member gives null, so only
                // time is controlled.
                return method.Name == "get_now" || method.Name == "get_nowUtc" ? now : (object)null;
            }
        }

        [Fact]
        public void dueTasksRunOnceOnTheTickAfterTheirTime()
        {
            var platform = DispatchProxy.Create<IPlatformStuff, Clock>();
            var clock = (Clock)(object)platform;
            IScheduler scheduler = new GameScheduler(platform);
            var ran = new List<object>();

            scheduler.schedule(300, ran.Add, "late");
            scheduler.schedule(100, ran.Add, "early");
            var removed = scheduler.schedule(200, ran.Add, "removed");
            // Scheduled with no argument, so the expected run list records null for it.
            var reset = scheduler.schedule(50, ran.Add);
            scheduler.remove(removed);
            scheduler.reset(reset, 250);

            clock.now = clock.now.AddMilliseconds(99);
            scheduler.tickTack();
            Assert.Empty(ran);
            clock.now = clock.now.AddMilliseconds(1);
            scheduler.tickTack();
            clock.now = clock.now.AddMilliseconds(1000);
            scheduler.tickTack();
            // A second tick at the same moment must run nothing again; the three expected entries
            // show each task ran once and the removed one never ran.
            scheduler.tickTack();

            Assert.Equal(new object[] { "early", "late", null }, ran);
        }
    }
}
