/*
 * Tests that start the app through AppSession hosts with a station setting and then read
 * view-model state: the timetable window's day tables, the hour labels' brushes and minute
 * countdown, the main window's height as buttons are added, and the notification and link for each
 * update-check result. Each test builds its own host, so the tests share no state.
 */
using System;
using System.Linq;
using System.Windows.Media;
using Silverlight;
using Xunit;
using Zenvovan.RadikoButton;
using Zenvovan.RadikoButton.ViewModels;

namespace RadikoButton2.Tests
{
    /// <summary>The rules of the view models.</summary>
    public class ViewModelTests
    {
        [Fact]
        public void TimetableStartsAtTheEarliestProgrammeOnAirAndRunsToTheDaysEnd()
        {
            var host = AppSession.Start(true, AppSession.Setting("JP13", false, "TBS", "QRR")).StartPlayer();
            var app = (App)host.Application;
            var tables = ((MainPageViewModel)((MainPage)app.RootVisual).DataContext).TimeTableWindowVm.TimeTables;
            // The broadcast day ends at 29:00, which is 05:00 the next morning. Subtracting 5
            // hours first makes times between midnight and 05:00 count as the previous day: at
            // 02:00 on the 10th, minus 5 hours gives the 9th, so dayEnd is 05:00 on the 10th.
            var dayEnd = DateTime.Now.AddHours(-5).Date.AddHours(29);
            var today = tables[0];
            var tbs = app.Settings.Stations.First(s => s.Id == "TBS");

            var earliest = app.Settings.Stations.Min(s => s.OnAirProgram.StartTime);
            // DTStart is the earliest on-air start cut down to the whole hour, so 14:37 becomes
            // 14:00.
            Assert.Equal(earliest.Date.AddHours(earliest.Hour), today.DTStart);
            // There is one label per whole hour from DTStart up to dayEnd, so 14:00 to 05:00 gives
            // 15 labels.
            Assert.Equal((int)(dayEnd - today.DTStart).TotalHours, today.Labels.Count);
            Assert.Equal(today.DTStart, today.Labels[0].DTLabel);
            Assert.Same(tbs.OnAirProgram, today.RadioPrograms[tbs].First());
            // The first day's last programme ends exactly at dayEnd, and the second table starts
            // there, so consecutive days join without a gap or overlap.
            Assert.Equal(dayEnd, today.RadioPrograms[tbs].Last().EndTime);
            Assert.Equal(dayEnd, tables[1].DTStart);
            Assert.Equal(6, tables[1].RadioPrograms[tbs].Count);
        }

        [Fact]
        public void TimeLabelsAreColouredByTheHour()
        {
            var label = new TimeLabelViewModel { DTLabel = DateTime.Today.AddHours(14).AddMinutes(30) };
            Assert.Equal(Color.FromArgb(255, 245, 119, 0), ((SolidColorBrush)label.Background).Color);
            Assert.Equal(Colors.White, ((SolidColorBrush)label.Foreground).Color);
            // The same label instance is reused, so changing DTLabel must refresh both brushes.
            label.DTLabel = DateTime.Today.AddHours(11);
            Assert.Equal(Color.FromArgb(255, 255, 240, 39), ((SolidColorBrush)label.Background).Color);
            Assert.Equal(Colors.Gray, ((SolidColorBrush)label.Foreground).Color);
            label.DTLabel = DateTime.Today.AddHours(23);
            Assert.Equal(Color.FromArgb(255, 82, 29, 111), ((SolidColorBrush)label.Background).Color);
            // The result is the minutes from the given time up to DTLabel, so 22:35 to 23:00 gives
            // 25.
            Assert.Equal(25, label.GetMinituesToStartTime(DateTime.Today.AddHours(22).AddMinutes(35)));
            // A time already past the label's start gives 0 rather than a negative count.
            Assert.Equal(0, label.GetMinituesToStartTime(DateTime.Today.AddHours(23).AddMinutes(1)));
        }

        [Fact]
        public void PlayerGrowsARowForEveryNineButtons()
        {
            var eight = new[] { "TBS", "QRR", "LFR", "JORF", "NHK1", "ABC", "MBS", "HBC" };
            var host = AppSession.Start(true, AppSession.Setting("JP13", false, eight));
            host.Act("click スタート");
            Assert.Equal(100, host.Application.MainWindow.Height);

            // Eight buttons give a height of 100, while adding a ninth raises it to 164, which is
            // 64 more.
            host = AppSession.Start(true, AppSession.Setting("JP13", false, eight.Concat(new[] { "STV" }).ToArray()));
            host.Act("click スタート");
            Assert.Equal(164, host.Application.MainWindow.Height);
        }

        [Fact]
        public void UpdateCheckTellsWhatHappened()
        {
            // Each case pairs an update-check result with the text its notification must contain
            // and the address the link button must point to.
            var cases = new[]
            {
                Tuple.Create(UpdateCheck.Available, "新しい版をダウンロードしました", "http://radio-mirror.example/radiko/radikobutton2"),
                Tuple.Create(UpdateCheck.Platform, "新しい Silverlight が必要です", "http://www.microsoft.com/getsilverlight/"),
                Tuple.Create(UpdateCheck.Security, "手動でインストールしてください", "http://radio-mirror.example/radiko/radikobutton2/update"),
            };
            foreach (var c in cases)
            {
                var host = AppSession.Start(true, AppSession.Setting("JP13", false, "TBS"), c.Item1);
                // One line of Outside must begin with the notification prefix and contain this
                // case's message.
                Assert.Contains(host.Outside, l => l.StartsWith("notification: RadikoButton2 | ") && l.Contains(c.Item2));
                Assert.EndsWith("-> " + c.Item3, host.Line("HyperlinkButton#Link"));
            }
            // When there is no update, Outside must stay empty, so no notification is raised at
            // all.
            Assert.Empty(AppSession.Start(true, AppSession.Setting("JP13", false, "TBS"), UpdateCheck.None).Outside);
        }
    }
}
