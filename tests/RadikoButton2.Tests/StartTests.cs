using System;
using System.IO.IsolatedStorage;
using System.Linq;
using Silverlight;
using Xunit;
using Zenvovan.RadikoButton;
using Zenvovan.RadikoButton.Models;
using Zenvovan.RadikoButton.ViewModels;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RadikoButton2.Tests
{
    public class StartTests
    {
        [Fact]
        public void SavedSettingsAreReadBackByTheNextStart()
        {
            IsolatedStorageFile.GetUserStoreForApplication().DeleteFile("setting.xml");
            var saved = new AppSettings();
            saved.LoadSetting();
            saved.AreaId = "JP13";
            saved.UseMediaElement = true;
            saved.Stations.Add(new Station { Id = "TBS", Name = "TBS" });
            saved.Stations.Add(new Station { Id = "QRR", Name = "QR" });
            saved.SaveSetting();

            var read = new AppSettings();
            read.LoadSetting();

            Assert.Equal("JP13", read.AreaId);
            Assert.True(read.UseMediaElement);
            Assert.Equal(new[] { "TBS", "QRR" }, read.Stations.Select(s => s.Id));
        }

        [Fact]
        public void InTheBrowserTheSettingPageIsShown()
        {
            var host = new Host(false, new Uri("http://radio-mirror.example/radiko/radikobutton.xap"), UpdateCheck.None);
            host.Start(typeof(App));

            var page = Assert.IsType<SettingPage>(host.Application.RootVisual);
            Assert.IsType<SettingPageViewModel>(page.DataContext);
        }
    }
}
