using System;
using System.IO;
using Xunit;

namespace Flamingo.Tests
{
    public class DeviceTests : IDisposable
    {
        private readonly string _data = Path.Combine(Path.GetTempPath(), "flamingo-device-" + Guid.NewGuid().ToString("N"));
        private readonly ServerProcess _server = new ServerProcess();

        public void Dispose()
        {
            _server.Dispose();
            if (Directory.Exists(_data))
                Directory.Delete(_data, true);
        }

        [Fact]
        public void FirstLaunchShowsTheTutorialBackWalksItsPagesContinueOpensRegistration()
        {
            using var device = new DeviceProcess(_server, _data);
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
            using var device = new DeviceProcess(_server, _data);
            device.Send("launch");
            var screen = device.Send("broadcast com.android.vending.INSTALL_REFERRER referrer=utm_source%3Dnews%26utm_campaign%3Dspring");
            Assert.Contains("Referrer: utm_source=news&utm_campaign=spring;", screen);
            device.Quit();
            var stored = File.ReadAllText(Path.Combine(_data, "shared_prefs", "flamingo.preferences.xml"));
            Assert.Contains("<string name=\"InstallReferrer\">\"utm_source=news&amp;utm_campaign=spring\"</string>", stored);
        }

        [Fact]
        public void SettingsSurviveARestartWithTheSameDataFolder()
        {
            using (var device = new DeviceProcess(_server, _data))
            {
                device.Send("launch");
                device.Send("page tutorial_pager 2");
                device.Send("tap Tutorial_confirmButton");
                device.Send("type phone_field 2015550123");
                device.Send("tap register_button");
                device.Send("type code_field " + _server.SmsCode("12015550123"));
                Assert.Contains("activity: MainTabbedScreen", device.Send("tap verify_button"));
                device.Quit();
            }
            using (var device = new DeviceProcess(_server, _data))
                Assert.Contains("activity: MainTabbedScreen", device.Send("launch"));
        }
    }
}
