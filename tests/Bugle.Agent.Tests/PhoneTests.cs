using System.Linq;
using Eldenia.Bugle.Agent.Network;
using Xunit;

namespace Eldenia.Bugle.Agent.Tests
{
    public class PhoneTests : IClassFixture<PhoneFixture>
    {
        private const string Phone = PhoneFixture.Address;
        private readonly PhoneFixture fixture;

        public PhoneTests(PhoneFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void Fetch_CachesTheConfigurationOnce()
        {
            var replies = Agent.Run("fetch phone " + Phone + " --force", r => !r.StartsWith("Okay."));
            Assert.StartsWith("Configuration from '" + Phone + "' has been successfully fetched.", replies.Last());
            Assert.Contains(Phone, Agent.Reply("show cache"));

            Assert.Equal(
                "Configuration from '" + Phone + "' has been already fetched. Use '--force' to fetch it anew.",
                Agent.Reply("fetch phone " + Phone));
        }

        [Theory]
        [InlineData("proxy", "<Proxy_1_ group=\"Ext_1/Proxy_and_Registration\" ua=\"na\">127.0.0.1</Proxy_1_>")]
        [InlineData("//User_ID_1_ -t xpath", "<User_ID_1_ group=\"Ext_1/Subscriber_Information\" ua=\"na\">1001</User_ID_1_>")]
        [InlineData("phone/general -t group", "<Station_Name group=\"Phone/General\" ua=\"rw\">Front Desk</Station_Name>")]
        [InlineData("rw -t ua", "<Station_Name group=\"Phone/General\" ua=\"rw\">Front Desk</Station_Name>\r\n<Display_Name_1_ group=\"Ext_1/Subscriber_Information\" ua=\"rw\">Front Desk</Display_Name_1_>")]
        [InlineData("nosuchsetting", "Nothing matches the '//*[contains(translate(local-name(), 'ABCDEFGHIJKLMNOPQRSTUVWXYZ', 'abcdefghijklmnopqrstuvwxyz'),'nosuchsetting')]' xpath expression.")]
        public void GetPhone_SelectsTheSettingsThatMatch(string pattern, string expected)
        {
            var replies = Agent.Run("get phone " + Phone + " " + pattern, r => !r.StartsWith("Okay."));

            Assert.Equal(expected.Replace("\r\n", System.Environment.NewLine), replies.Last().TrimStart());
        }

        [Fact]
        public void Reboot_RequestsTheRebootUrl()
        {
            Assert.Equal("God Save The Queen!", Agent.Reply("reboot " + Phone));
            Assert.True(fixture.Received("\"GET /admin/reboot HTTP/1."));
        }

        [Theory]
        [InlineData("", "/admin/resync HTTP")]
        [InlineData(" http://127.0.0.1/a.xml", "/admin/resync?http://127.0.0.1:80/a.xml HTTP")]
        [InlineData(" /b.xml", "/admin/resync?https://127.0.0.1/b.xml HTTP")]
        [InlineData(" 127.0.0.1:8080/c.xml", "/admin/resync?https://127.0.0.1:8080/c.xml HTTP")]
        [InlineData(" debugoff", "/admin/resync?https://127.0.0.1/debugoff.xml HTTP")]
        [InlineData(" debugon", "/admin/resync?https://127.0.0.1/debugon.xml?syslog=@self HTTP")]
        public void Resync_RequestsTheResyncUrlWithItsPath(string path, string expected)
        {
            expected = expected.Replace("@self", NetworkInformation.GetSelfAddress().ToString());

            Assert.Equal("God Save The Queen!", Agent.Reply("resync " + Phone + path));
            Assert.True(fixture.Received("\"GET " + expected), expected);
        }

        [Fact]
        public void Fetch_RepliesTheErrorWhereNothingListens()
        {
            var replies = Agent.Run("fetch phone 127.0.0.6", r => !r.StartsWith("Okay."));

            Assert.Contains("refused", replies.Last());
        }
    }
}
