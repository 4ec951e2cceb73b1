using Xunit;

namespace Flamingo.Tests
{
    public class DeviceTests : PhoneTestBase
    {
        [Fact]
        public void FirstLaunchShowsTheTutorialBackWalksItsPagesContinueOpensRegistration()
        {
            using var device = new DeviceProcess(Server, Dir());
            var first = device.Send("launch");
            Assert.Contains("activity: TutorialScreen", first);
            Assert.Contains("Tutorial_Slide1", first);
            var last = device.Send("page tutorial_pager 2");
            Assert.Contains("Tutorial_Slide3", last);
            Assert.Contains("Tutorial_confirmButton Button \"Continue\"", last);
            var back = device.Send("back");
            Assert.Contains("Tutorial_Slide2", back);
            Assert.DoesNotContain("Tutorial_confirmButton", back);
            device.Send("page tutorial_pager 2");
            Assert.Contains("activity: InstallScreen", device.Send("tap Tutorial_confirmButton"));
            Assert.Contains("activity: none", device.Send("back"));
        }

        [Fact]
        public void TheInstallReferrerBroadcastIsStored()
        {
            var dir = Dir();
            using var device = new DeviceProcess(Server, dir);
            device.Send("launch");
            var screen = device.Send("broadcast com.android.vending.INSTALL_REFERRER referrer=utm_source%3Dnews%26utm_campaign%3Dspring");
            Assert.Contains("Referrer: utm_source=news&utm_campaign=spring;", screen);
            device.Quit();
            Assert.Equal("utm_source=news&amp;utm_campaign=spring", Pref(dir, "InstallReferrer"));
        }

        [Fact]
        public void SettingsSurviveARestartWithTheSameDataFolder()
        {
            var dir = Dir();
            using (var device = new DeviceProcess(Server, dir))
            {
                Assert.Contains("activity: MainTabbedScreen", Register(device, "2015550123"));
                device.Quit();
            }
            using (var device = new DeviceProcess(Server, dir))
            {
                var restarted = device.Send("launch");
                Assert.Contains("activity: MainTabbedScreen", restarted);
                Assert.Contains("balance_label TextView \"Balance: 10\"", restarted);
            }
        }
    }
}
