using System.Linq;
using Xunit;

namespace Eldenia.Bugle.Agent.Tests
{
    /// <summary>
    /// Needs stund on 127.0.0.1 and 127.0.0.2, as the README's test command starts it.
    /// </summary>
    public class StunTests
    {
        [Fact]
        public void Stun_ReportsAnOpenNetworkAgainstTheSetServer()
        {
            Assert.StartsWith("Default STUN server changed from ", Agent.Reply("set stun 127.0.0.1"));

            var replies = Agent.Run("stun", r => r.Contains("Network type:"));

            Assert.Equal("Detecting NAT using 127.0.0.1:3478", replies[0]);
            Assert.Matches(@"Network type:    OpenInternet\s+Local endpoint:  0\.0\.0\.0:(\d+)\s+Public endpoint: 127\.0\.0\.1:\1", replies[1]);
        }

        [Fact]
        public void Stun_BindsTheGivenPort()
        {
            var replies = Agent.Run("stun 127.0.0.1 -p 40000", r => r.Contains("Network type:"));

            Assert.Matches(@"Local endpoint:  0\.0\.0\.0:40000\s+Public endpoint: 127\.0\.0\.1:40000", replies[1]);
        }

        [Fact]
        public void Stun_ReportsUdpBlockedWhereNoServerAnswers()
        {
            var replies = Agent.Run("stun 127.0.0.9", r => r.Contains("Network type:"));

            Assert.Contains("Network type:    UdpBlocked", replies[1]);
            Assert.DoesNotContain("Public endpoint", replies[1]);
        }

        [Fact]
        public void GetStun_GivesTheServerThatSetStunSet()
        {
            Assert.Matches(@":3478 to .*127\.0\.0\.1\]?:3479\.$", Agent.Reply("set stun 127.0.0.1:3479"));
            Assert.Matches(@"127\.0\.0\.1\]?:3479$", Agent.Reply("get stun"));
            Agent.Reply("set stun 127.0.0.1");

            Assert.Equal(Resources.CommandHelp.SetStun, Agent.Reply("set stun"));
        }
    }
}
