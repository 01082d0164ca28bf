using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using Eldenia.Bugle.Agent.Network;
using Xunit;

namespace Eldenia.Bugle.Agent.Tests
{
    public class NetworkTests : IClassFixture<PhoneFixture>
    {
        [Fact]
        public void ShowNetworks_ListsThisMachinesNetworks()
        {
            string reply = Agent.Reply("show networks");
            var addresses = Regex.Matches(Agent.Output("ip", "-o -4 addr show scope global up"), @"inet ([\d.]+)/")
                .Cast<Match>().Select(m => m.Groups[1].Value).ToList();

            Assert.NotEmpty(addresses);
            Assert.All(addresses, a => Assert.Matches(Regex.Escape(a) + @" / 255\.[\d.]+", reply));
            Assert.DoesNotContain("127.0.0.1", reply);
        }

        [Fact]
        public void ShowArp_ListsTheArpTableAndThisMachinesAddresses()
        {
            string reply = Agent.Reply("show arp");

            foreach (string row in File.ReadAllLines("/proc/net/arp").Skip(1).Where(r => r.Contains(" 0x2 ")))
            {
                string[] cells = row.Split(new[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries);
                Assert.Matches(Regex.Escape(cells[0]) + @"\s+" + cells[3].ToUpperInvariant().Replace(':', '-') + @"\s+Dynamic", reply);
            }

            Assert.Matches(@"127\.0\.0\.1\s+Static", reply);
        }

        [Fact]
        public void ScanIcmp_FindsEachAnsweringAddressOfTheNetwork()
        {
            var replies = Agent.Run("scan icmp 127.0.0.0/29", r => r.Contains(" ms]"));
            var found = Regex.Matches(replies.Last(), @"^([\d.]+)\s+\[", RegexOptions.Multiline).Cast<Match>().Select(m => m.Groups[1].Value);

            Assert.Equal(Enumerable.Range(1, 6).Select(i => "127.0.0." + i), found.OrderBy(a => a));
        }

        [Fact]
        public void ScanHttp_FindsOnlyTheAddressWhereHttpAnswers()
        {
            var replies = Agent.Run("scan http 127.0.0.0/29", r => !r.StartsWith("Okay."));
            Assert.Equal(PhoneFixture.Address, replies.Last().Trim());

            replies = Agent.Run("scan http 127.0.0.7", r => !r.StartsWith("Okay."));
            Assert.Equal("No HTTP enabled devices were found :(", replies.Last());
        }

        [Theory]
        [InlineData("10.1.2.3/29", "10.1.2.0", "10.1.2.7", "10.1.2.1", "10.1.2.6")]
        [InlineData("10.1.2.3/255.255.255.0", "10.1.2.0", "10.1.2.255", "10.1.2.1", "10.1.2.254")]
        [InlineData("10.1.*.*", "10.1.0.0", "10.1.255.255", "10.1.0.1", "10.1.255.254")]
        [InlineData("10.1.2.3/31", "10.1.2.2", "10.1.2.3", "10.1.2.2", "10.1.2.3")]
        [InlineData("10.1.2.3", "10.1.2.3", "10.1.2.3", "10.1.2.3", "10.1.2.3")]
        public void IPNetworkAddress_GivesTheNetworkAndItsFirstAndLastAddresses(string text, string network, string broadcast, string min, string max)
        {
            var address = IPNetworkAddress.Parse(text);

            Assert.Equal(network, address.Network.ToString());
            Assert.Equal(broadcast, address.Broadcast.ToString());
            Assert.Equal(min, address.MinAddress.ToString());
            Assert.Equal(max, address.MaxAddress.ToString());
        }

        [Fact]
        public void IPAddressRange_CountsAcrossByteBoundariesAndRefusesAReversedRange()
        {
            var range = IPAddressRange.Parse("10.0.0.254-10.0.1.1");

            Assert.Equal(new[] { "10.0.0.254", "10.0.0.255", "10.0.1.0", "10.0.1.1" }, range.Select(a => a.ToString()));
            Assert.True(range.IsIn(IPAddress.Parse("10.0.1.0")));
            Assert.False(range.IsIn(IPAddress.Parse("10.0.1.2")));
            Assert.Throws<System.ArgumentException>(() => IPAddressRange.Parse("10.0.1.1-10.0.0.254"));
            Assert.Throws<System.ArgumentException>(() => IPNetworkAddress.Parse("10.0.0.0/33"));
        }
    }
}
