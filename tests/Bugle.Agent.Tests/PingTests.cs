using System.Linq;
using Xunit;

namespace Eldenia.Bugle.Agent.Tests
{
    public class PingTests
    {
        [Fact]
        public void Ping_SendsTheCountAndReports()
        {
            var replies = Agent.Run("ping 127.0.0.1 -n 2 --interval 100", r => r.Contains("loss"));

            Assert.StartsWith("Pinging ", replies[0]);
            Assert.Equal(2, replies.Count(r => r.StartsWith("127.0.0.1: size=32 rtt=")));
            Assert.StartsWith("2/2 (0% loss) RTT min=", replies.Last());
        }

        [Fact]
        public void PingRepeated_EndsOnPingStopWithTheReport()
        {
            var replies = Agent.Run("ping -t 127.0.0.1 --interval 500", r => r.Contains("rtt="));
            Assert.StartsWith("Pinging ", replies[0]);

            Assert.Matches(@"^(\d+)/\1 \(0% loss\)", Agent.Reply("ping stop"));
            Assert.Equal("There is no repeated ping operation in progress...", Agent.Reply("ping stop"));
        }

        [Fact]
        public void Ping_RefusesOptionsOutOfRange()
        {
            Assert.Contains("'count' must be in the range 1-32", Agent.Reply("ping 127.0.0.1 -n 0"));
            Assert.Contains("'ttl' must be in the range 1-255", Agent.Reply("ping 127.0.0.1 -i 0"));
            Assert.Contains("'interval' must be in the range 500-60000", Agent.Reply("ping -t 127.0.0.1 --interval 100"));
        }

        [Fact]
        public void Tracert_ReachesLoopbackAtHopOne()
        {
            var replies = Agent.Run("tracert 127.0.0.1 -d", r => r.StartsWith("Trace "));

            Assert.Contains("over a maximum of 32 hops:", replies[0]);
            Assert.Matches(@"^ 1(\s+\d+ ms){3}  127\.0\.0\.1$", replies[1]);
            Assert.StartsWith("Trace completed in ", replies[2]);
        }

        [Fact]
        public void Tracert_ShowsTheRoutersHopThenTheTarget()
        {
            Namespaces.AssertReady();

            var replies = Agent.Run("tracert 10.201.2.2 -d", r => r.StartsWith("Trace "));

            Assert.Matches(@"^ 1(\s+\d+ ms){3}  10\.201\.1\.2$", replies[1]);
            Assert.Matches(@"^ 2(\s+\d+ ms){3}  10\.201\.2\.2$", replies[2]);
            Assert.StartsWith("Trace completed in ", replies[3]);
        }

        [Fact]
        public void Tracert_RefusesASecondTraceAndStopsOnTracertStop()
        {
            Namespaces.AssertReady();

            var first = new System.Collections.Concurrent.BlockingCollection<string>();
            Commands.Processor.Process("tracert 10.201.2.9 -d -w 1000 -q 1", (s, e) => first.Add(e.Reply));
            string reply;
            Assert.True(first.TryTake(out reply, 5000) && reply.Contains("Tracing route to 10.201.2.9"));

            Assert.Equal("Another traceroute operation is in progress...", Agent.Reply("tracert 127.0.0.1"));
            Assert.Null(Agent.Reply("tracert stop", 1));

            while (first.TryTake(out reply, 5000) && !reply.StartsWith("Trace "))
            {
            }

            Assert.StartsWith("Trace canceled at user request after ", reply);
            Assert.Equal("There is no traceroute operation in progress...", Agent.Reply("tracert stop"));
        }

        [Fact]
        public void Tracert_RefusesMaxHopsOutOfRange()
        {
            Assert.Contains("'max-hops' must be in the range 1-256", Agent.Reply("tracert 127.0.0.1 -h 0"));
        }

        /// <summary>
        /// The test hosts of tests/netns.sh; their addresses are probed only when they route there.
        /// </summary>
        private static class Namespaces
        {
            public static void AssertReady()
            {
                Assert.True(
                    Agent.Output("ip", "route get 10.201.2.9").Contains(" dev bugle0 "),
                    "10.201.2.0/24 does not route to the test hosts: run 'tests/netns.sh up' first");
            }
        }
    }
}
