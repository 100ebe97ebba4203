/*
 * Checks that what SaveSetting writes is what the next LoadSetting reads; the assembly-wide
 * attribute runs all tests one at a time, because they share one isolated store.
 */
using System;
using System.IO.IsolatedStorage;
using System.Linq;
using Xunit;
using Zenvovan.RadikoButton;
using Zenvovan.RadikoButton.Models;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RadikoButton2.Tests
{
    public class StartTests
    {
        [Fact]
        public void SavedSettingsAreReadBackByTheNextStart()
        {
            // Deleting setting.xml first makes LoadSetting start with no saved file.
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

            // With AreaId null, the save writes an empty Settings element and drops the stations
            // as well.
            read.AreaId = null;
            read.SaveSetting();
            Assert.Equal("<Settings />", AppSession.ReadSetting().ToString());
        }
    }
}
