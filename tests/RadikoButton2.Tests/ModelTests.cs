/*
 * Checks the model rules one at a time: when a RadioProgram counts as on air and when it raises
 * ScheduleTrigger, how scheduling picks RadioPrograms.CurrentPlayingProgram, how a Station reads
 * and writes its XML, and how player and portal addresses follow the settings and the host's
 * source. Tests that need a running app start it through the AppSession helpers and change app
 * objects through host.Run; the others build models directly.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using Xunit;
using Zenvovan.RadikoButton;
using Zenvovan.RadikoButton.Models;

namespace RadikoButton2.Tests
{
    /// <summary>The rules of the models.</summary>
    public class ModelTests
    {
        [Fact]
        public void ProgrammeIsOnAirAtBothEndsAndKicksItsSchedule()
        {
            var start = DateTime.Now.Date.AddDays(2).AddHours(9);
            var program = new RadioProgram { StationId = "TBS", StartTime = start, EndTime = start.AddMinutes(30) };
            var modes = new System.Collections.Generic.List<PlayMode>();
            program.ScheduleTrigger += (s, e) => modes.Add(e.Mode);

            // Both ends of the window count as on air, and one tick outside either end does not.
            Assert.True(program.CheckOnAirSchedule(start));
            Assert.True(program.CheckOnAirSchedule(start.AddMinutes(30)));
            Assert.False(program.CheckOnAirSchedule(start.AddTicks(-1)));
            Assert.False(program.CheckOnAirSchedule(start.AddMinutes(30).AddTicks(1)));

            // Refresh raises nothing before IsScheduled is set, and nothing 11 seconds before the
            // start after it is set; the two refreshes after that must add exactly one Play
            // between them.
            program.Refresh(start.AddMinutes(-1));
            program.IsScheduled = true;
            program.Refresh(start.AddSeconds(-11));
            Assert.Empty(modes);
            program.Refresh(start.AddSeconds(-10));
            program.Refresh(start.AddMinutes(5));
            Assert.Equal(new[] { PlayMode.Play }, modes);
            Assert.True(program.IsNowOnAir);
            program.Refresh(start.AddMinutes(30).AddSeconds(1));
            Assert.Equal(new[] { PlayMode.Play, PlayMode.Stop }, modes);
            Assert.False(program.IsNowOnAir);

            // Coming back inside the window raises Play again, and turning IsScheduled off and on
            // re-arms the trigger, so the next refresh inside adds a fourth event.
            program.Refresh(start.AddMinutes(1));
            Assert.Equal(PlayMode.Play, modes.Last());
            program.IsScheduled = false;
            program.IsScheduled = true;
            program.Refresh(start.AddMinutes(2));
            Assert.Equal(new[] { PlayMode.Play, PlayMode.Stop, PlayMode.Play, PlayMode.Play }, modes);
        }

        [Fact]
        public void SchedulingMakesTheCurrentProgramme()
        {
            // Each tuple gives the test server a station, a title and two numbers that place the
            // programme's start and end; the list read after start is expected to hold eight
            // programmes, already sorted by StartTime.
            using (var server = AppSession.ServerWith(Tuple.Create("TBS", "前の番組", -90.0, -60.0), Tuple.Create("TBS", "今の番組", -60.0, 120.0),
                Tuple.Create("QRR", "昼の番組", -60.0, 120.0), Tuple.Create("QRR", "夜の番組", 120.0, 240.0)))
            {
                var host = AppSession.Start(server, true, AppSession.Setting("JP13", false, "TBS", "QRR")).StartPlayer();
                var programs = ((App)host.Application).RadioPrograms;
                var all = programs.GetPrograms(p => true);
                Assert.Equal(8, all.Count);
                Assert.Equal(all.OrderBy(p => p.StartTime).Select(p => p.Id), all.Select(p => p.Id));
                var tbs = all.First(p => p.Title == "今の番組");
                var qrr = all.First(p => p.Title == "昼の番組");

                // Only one programme is current: scheduling 昼の番組 replaces 今の番組 and clears its
                // IsScheduled, while scheduling 前の番組, whose numbers put it wholly before the
                // others, leaves the current one as it is.
                host.Run(() => tbs.IsScheduled = true);
                Assert.Same(tbs, programs.CurrentPlayingProgram);
                host.Run(() => qrr.IsScheduled = true);
                Assert.Same(qrr, programs.CurrentPlayingProgram);
                Assert.False(tbs.IsScheduled);
                host.Run(() => all.First(p => p.Title == "前の番組").IsScheduled = true);
                Assert.Same(qrr, programs.CurrentPlayingProgram);
            }
        }

        [Fact]
        public void StationReadsWritesAndDescribesItself()
        {
            // With only a Name, the Id comes back null but the other text fields come back empty,
            // not null.
            var bare = Station.CreateFromXml(XElement.Parse("<Station><Name>TBS</Name></Station>"));
            Assert.Null(bare.Id);
            Assert.Equal(new[] { string.Empty, string.Empty, string.Empty, string.Empty }, new[] { bare.StationType, bare.Icon, bare.Url, bare.AsxUrl });

            // Elements in a namespace are read too, and a copy written by ToXElement and read back
            // makes CheckAndCopy return false.
            var station = Station.CreateFromXml(XElement.Parse(
                "<Station xmlns='urn:radio'><Id>NHK1</Id><Name>NHK</Name><Type>AM</Type><LogoSmall>l.png</LogoSmall><Link>http://a/</Link><AsxUrl>http://a/x.asx</AsxUrl></Station>"));
            Assert.Equal("http://a/x.asx", station.AsxUrl);
            Assert.False(Station.CreateFromXml(station.ToXElement()).CheckAndCopy(station));

            // OnAirInformation is the start and end as HH:mm, then the title and the performers;
            // with no programme it is the empty string.
            station.OnAirProgram = new RadioProgram { StartTime = DateTime.Today.AddHours(9), EndTime = DateTime.Today.AddHours(10), Title = "朝", Performers = "太郎" };
            Assert.Equal("09:00 - 10:00 朝 太郎", station.OnAirInformation);
            station.OnAirProgram = null;
            Assert.Equal(string.Empty, station.OnAirInformation);
        }

        [Fact]
        public void AddressesFollowTheHostAndTheOption()
        {
            var host = AppSession.Start(false);
            var settings = ((App)host.Application).Settings;

            // PlayerUri is player/ under the folder of the host's source; with UseMediaElement on,
            // a station that has an AsxUrl gets its id between underscores, while an empty AsxUrl,
            // or the option off, keeps the plain id.
            settings.UseMediaElement = true;
            Assert.Equal("http://radio-mirror.example/radiko/player/_NHK1_", new Station { Id = "NHK1", AsxUrl = "http://a/x.asx" }.PlayerUri.ToString());
            Assert.Equal("http://radio-mirror.example/radiko/player/TBS", new Station { Id = "TBS", AsxUrl = string.Empty }.PlayerUri.ToString());
            settings.UseMediaElement = false;
            Assert.Equal("http://radio-mirror.example/radiko/player/NHK1", new Station { Id = "NHK1", AsxUrl = "http://a/x.asx" }.PlayerUri.ToString());
            Assert.Equal("http://radio-mirror.example/radiko/portal/1-0-0", new Zenvovan.RadikoButton.ViewModels.HomeViewModel().NavigateUrl);

            // After a second host starts from another address, NavigateUrl follows the source of
            // the host that started last.
            new Silverlight.Host(false, new Uri("http://www.radio-portal.example/radiko/radikobutton.xap"), Silverlight.UpdateCheck.None).Start(typeof(App));
            Assert.Equal("http://www.radio-portal.example/radiko/portal/1-0-0", new Zenvovan.RadikoButton.ViewModels.HomeViewModel().NavigateUrl);
        }
    }
}
