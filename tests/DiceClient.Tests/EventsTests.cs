using System.Collections.Generic;
using Xunit;

namespace DiceClient.Tests
{
    [Collection("Engine")]
    public class EventsTests
    {
        private static int staticCalls;

        private static void CountStaticCall()
        {
            staticCalls++;
        }

        [Fact]
        public void AHandlerLeavesDuringARaiseAStaticHandlerIsKeptAndAnotherArgumentTypeReplaysNothing()
        {
            List<long> seen = new List<long>();
            Events.HandlerImpl1<long>.Method leaver = null;
            leaver = v => { seen.Add(-v); Events.Unsubscribe(EventEnum.OnMissionBoxOpen, leaver); };
            Events.HandlerImpl1<long>.Method stayer = v => seen.Add(v);
            Events.Subscribe(EventEnum.OnMissionBoxOpen, leaver);
            Events.Subscribe(EventEnum.OnMissionBoxOpen, stayer);

            // The leaver goes during the raise, and the other handler still gets the value.
            Events.Invoke(EventEnum.OnMissionBoxOpen, 5L);
            // An int is no long: the handler is skipped, not called with the last value again.
            Events.Invoke(EventEnum.OnMissionBoxOpen, 7);
            Events.Unsubscribe(EventEnum.OnMissionBoxOpen, stayer);
            Assert.Equal(new long[] { -5, 5 }, seen);

            Events.Subscribe(EventEnum.OnFreeBoxOpen, CountStaticCall);
            Events.Invoke(EventEnum.OnFreeBoxOpen);
            Events.Invoke(EventEnum.OnFreeBoxOpen);
            Events.Unsubscribe(EventEnum.OnFreeBoxOpen, CountStaticCall);
            Assert.Equal(2, staticCalls);
        }
    }
}
