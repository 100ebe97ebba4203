/*
 * Plays each feature of the app as a user would. A test starts the app through AppSession or a
 * Host, sends text actions such as select, click, check, browse, hover, drag and press, and reads
 * the screen back as lines of text. Host.Line gives the screen line that holds a text, or null,
 * and Host.Outside records what the app asked of the world outside it: message boxes, links,
 * scripts and window moves. host.Run changes app objects directly. Start(false) runs the app in
 * the browser, where it shows the setting page; Start(true) with a setting runs it out of the
 * browser, and StartPlayer goes on to the player.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Text.RegularExpressions;
using Silverlight;
using Xunit;
using Zenvovan.RadikoButton;
using Zenvovan.RadikoButton.ViewModels;
using Zenvovan.RadikoButton.Views;
using Zenvovan.Toolkit.MVC;

namespace RadikoButton2.Tests
{
    /// <summary>One test for each thing the app does, played as the user does through the host.</summary>
    public class UserActionTests
    {
        /// <summary>The screen lines of the items of that list.</summary>
        private static string[] Items(Host host, string list)
        {
            // Takes the ListBoxItem lines that follow the first line naming the list; in them >
            // marks the selected item and - marks the others, as in ListBoxItem > 東京.
            return host.Screen().Split(Environment.NewLine).SkipWhile(l => !l.Contains(list)).Skip(1).TakeWhile(l => l.Contains("ListBoxItem")).Select(l => l.Trim()).ToArray();
        }

        /// <summary>
        /// Shorthand for one programme of the test server: the station, the title and the two
        /// numbers that place its start and end.
        /// </summary>
        private static Tuple<string, string, double, double> P(string station, string title, double start, double end)
        {
            return Tuple.Create(station, title, start, end);
        }

        [Fact]
        public void SettingPageListsAreasByNumberWithTokyoAndItsStations()
        {
            var host = AppSession.Start(false);

            // In the browser the root visual is the setting page: the areas are in number order
            // with Tokyo selected and its stations listed, and the version and the source folder
            // appear as texts.
            Assert.IsType<Zenvovan.RadikoButton.ViewModels.SettingPageViewModel>(Assert.IsType<SettingPage>(host.Application.RootVisual).DataContext);
            var screen = host.Screen();
            Assert.Equal(new[] { "ListBoxItem - 北海道", "ListBoxItem > 東京", "ListBoxItem - 大阪", "ListBoxItem - 福岡" }, Items(host, "AreaList"));
            Assert.Contains("ListBoxItem - TBSラジオ", screen);
            Assert.Contains("\"Version: 1.0.0\"", screen);
            Assert.Contains("\"http://radio-mirror.example/radiko/\"", screen);
        }

        [Fact]
        public void ChoosingAnotherAreaListsItsStations()
        {
            var host = AppSession.Start(false);

            // Choosing Osaka replaces Tokyo's stations with Osaka's.
            host.Act("select AreaList 大阪");

            Assert.NotNull(host.Line("ListBoxItem - エービーシーラジオ"));
            Assert.Null(host.Line("TBSラジオ"));
        }

        [Fact]
        public void EditingTheButtons()
        {
            // Save and install stay disabled while the switch list is empty. Once TBS is added its
            // add button is disabled, and Do reports a click on a disabled control instead of
            // acting on it; Tokyo has five stations to add.
            var host = AppSession.Start(false);
            Assert.Contains("(disabled)", host.Line("SaveButton"));
            Assert.Contains("(disabled)", host.Line("InstallButton"));

            host.Act("select StationList TBSラジオ");
            host.Act("click 追加");
            Assert.Equal("AddButton is disabled", host.Do("click AddButton"));
            host.Act("click すべて追加");
            Assert.Equal(5, Items(host, "SwitchList").Length);
            host.Act("select SwitchList ラジオ日本");
            host.Act("click 削除");
            Assert.Equal(4, Items(host, "SwitchList").Length);
            Assert.DoesNotContain("(disabled)", host.Line("SaveButton"));
            host.Act("click すべて削除");

            Assert.Contains("(disabled)", host.Line("SaveButton"));
            Assert.Contains("(disabled)", host.Line("InstallButton"));
        }

        [Fact]
        public void SaveKeepsTheSettingForTheNextStart()
        {
            var host = AppSession.Start(false);
            host.Act("select AreaList 大阪");
            host.Act("click すべて追加");
            host.Act("click 保存");

            // The saved file holds AreaId, UseMediaElement and the station ids in list order;
            // Osaka's two stations are ABC and MBS.
            var saved = AppSession.ReadSetting();
            Assert.Equal("JP27", (string)saved.Element("AreaId"));
            Assert.Equal("false", (string)saved.Element("UseMediaElement"));
            Assert.Equal(new[] { "ABC", "MBS" }, saved.Element("Stations").Elements("Station").Select(s => (string)s.Element("Id")));

            // A new host from the same source reads the file back: Osaka is selected, its id is
            // shown and there are two switches.
            var next = new Host(false, new Uri(AppSession.Source), UpdateCheck.None);
            next.Start(typeof(App));
            Assert.NotNull(next.Line("ListBoxItem > 大阪"));
            Assert.NotNull(next.Line("\"JP27\""));
            Assert.Equal(2, Items(next, "SwitchList").Length);

            // A setting file that is not well-formed XML is ignored, and the default, with Tokyo
            // selected, comes back.
            var malformed = AppSession.Start(false, "<Settings><AreaId>JP27</AreaId>");
            Assert.NotNull(malformed.Line("ListBoxItem > 東京"));
        }

        [Fact]
        public void InstallSavesInstallsAndShowsIt()
        {
            var host = AppSession.Start(false);
            host.Act("click すべて追加");

            // Install saves first, so the area is in the file; then the app counts as installed
            // and the install button is disabled.
            host.Act("click インストール");

            Assert.Equal("JP13", (string)AppSession.ReadSetting().Element("AreaId"));
            Assert.Equal(System.Windows.InstallState.Installed, host.Application.InstallState);
            Assert.Contains("[x]", host.Line("InstalledCheck"));
            Assert.Contains("(disabled)", host.Line("InstallButton"));
        }

        [Fact]
        public void OptionsDialogKeepsTheChoiceOnlyOnOk()
        {
            var host = AppSession.Start(false);
            var settings = ((App)host.Application).Settings;

            // Cancel drops a checked option and closes the dialog, so the box is clear again when
            // it reopens. The check box follows its view model's UseMediaElemet both ways, and
            // only OK copies the choice into the settings.
            host.Act("click オプション");
            host.Act("check UseAsxForNHK on");
            host.Act("click Cancel");
            Assert.False(settings.UseMediaElement);
            Assert.Null(host.Line("UseAsxForNHK"));

            host.Act("click オプション");
            Assert.Contains("[ ]", host.Line("UseAsxForNHK"));
            var option = (SettingOptionViewModel)host.Find<System.Windows.Controls.CheckBox>("UseAsxForNHK").DataContext;
            host.Run(() => option.UseMediaElemet = true);
            Assert.Contains("[x]", host.Line("UseAsxForNHK"));
            host.Run(() => option.UseMediaElemet = false);
            host.Act("check UseAsxForNHK on");
            host.Act("click OK");
            Assert.True(settings.UseMediaElement);
        }

        [Fact]
        public void HomeViewShowsThePortalAndFollowsItsAddress()
        {
            // The portal address is the source folder plus portal/1-0-0, and the message follows
            // the page shown: the login page and a live station page each have their own message,
            // and any other address falls back to the portal's.
            var host = AppSession.Start(true, AppSession.Setting("JP13", false, "TBS"));
            Assert.Contains("browser http://radio-mirror.example/radiko/portal/1-0-0", host.Line("WebBrowserControl"));
            Assert.Contains("ポータルページです", host.Line("MessageText"));

            host.Act("browse https://radiko.jp/ap/member/login/login_page");
            Assert.Contains("ログインページです", host.Line("MessageText"));
            host.Act("browse http://radiko.jp/#!/live/TBS");
            Assert.Contains("ラジオのページです", host.Line("MessageText"));
            host.Act("browse http://example.com/");
            Assert.Contains("ポータルページです", host.Line("MessageText"));
        }

        [Fact]
        public void StartShowsThePlayerWithTheStationsTheApiStillKnows()
        {
            // Start keeps only the stations the API still knows and drops NOSUCH both from the
            // buttons and from the saved file. It puts the mute button first, shrinks the main
            // window to 100 high and removes the home view.
            var host = AppSession.Start(true, AppSession.Setting("JP13", false, "TBS", "NOSUCH", "QRR"));

            host.Act("click スタート");

            var items = host.Screen().Split(Environment.NewLine).Where(l => l.Contains("ListBoxItem")).ToList();
            Assert.Equal(3, items.Count);
            Assert.Contains("ミュート", items[0]);
            Assert.Contains("TBSラジオ", items[1]);
            Assert.Contains("文化放送", items[2]);
            Assert.Equal(new[] { "TBS", "QRR" }, AppSession.ReadSetting().Element("Stations").Elements("Station").Select(s => (string)s.Element("Id")));
            Assert.Equal(100, host.Application.MainWindow.Height);
            Assert.Null(host.Line("HomeVw"));
        }

        [Fact]
        public void ChoosingAStationTunesThePlayer()
        {
            // With UseMediaElement on, TBS plays through the hidden browser with no media, and the
            // chosen button shows its name in brackets. NHK1 goes to the browser as _NHK1_ and
            // plays its ASX in the media element, and mute closes the media.
            var host = AppSession.Start(true, AppSession.Setting("JP13", true, "TBS", "NHK1")).StartPlayer();

            host.Act("select PresetButtons TBSラジオ");
            Assert.Contains("browser http://radio-mirror.example/radiko/player/TBS (hidden)", host.Line("WebBrowserControl"));
            Assert.StartsWith("ListBoxItem > (TBSラジオ) | ", host.Line("TBSラジオ").Trim());
            Assert.Contains("media (none)", host.Line("mediaPlayer"));

            host.Act("select PresetButtons NHKラジオ第1");
            Assert.Contains("player/_NHK1_", host.Line("WebBrowserControl"));
            Assert.Contains("media http://radio-mirror.example/radiko/asx/NHK1.asx Playing", host.Line("mediaPlayer"));
            Assert.StartsWith("ListBoxItem - TBSラジオ | (", host.Line("TBSラジオ").Trim());

            host.Act("select PresetButtons ミュート");
            Assert.Contains("media (none) Closed", host.Line("mediaPlayer"));

            // A programme of a station that has no button selects none.
            host.Run(() => ((App)host.Application).RadioPrograms.CurrentPlayingProgram = new Zenvovan.RadikoButton.Models.RadioProgram { StationId = "NOSUCH" });
            Assert.Null(host.Line("ListBoxItem > "));
            Assert.Contains("player/_MUTE_", host.Line("WebBrowserControl"));
        }

        [Fact]
        public void ButtonsShowTheProgrammeOnAirAndKeepItCurrent()
        {
            Host host;
            // The two TBS programmes change over at 3, and the change must show within the
            // 8-second wait below; the timetable button stays disabled until the programmes have
            // loaded.
            using (var server = AppSession.ServerWith(P("TBS", "朝の番組", -120, 3), P("TBS", "次の番組", 3, 120), P("QRR", "昼の番組", -120, 120)))
            {
                host = AppSession.Start(server, true, AppSession.Setting("JP13", false, "TBS", "QRR"));
                host.Act("click スタート");
                Assert.Contains("(disabled)", host.Line("TimetableButton"));

                Assert.True(host.WaitUntil(() => host.Line("朝の番組") != null, 5));
                Assert.Contains("QRR | (", host.Line("昼の番組"));
                Assert.DoesNotContain("(disabled)", host.Line("TimetableButton"));
                Assert.True(host.WaitUntil(() => host.Line("次の番組") != null, 8));
                Assert.Null(host.Line("朝の番組"));
            }

            // With the server gone the download fails, and the load still ends.
            var programs = new Zenvovan.RadikoButton.Models.RadioPrograms();
            host.Run(() => programs.RefreshProgramsAsync(((App)host.Application).Settings.Stations));
            Assert.True(host.WaitUntil(() => programs.IsReady, 5));
        }

        [Fact]
        public void TimetableWindowShowsTwoDaysOfProgrammes()
        {
            var host = AppSession.Start(true, AppSession.Setting("JP13", false, "TBS", "QRR")).StartPlayer();
            // The broadcast day starts at 05:00: going back five hours, taking the date and adding
            // five hours gives 05:00 on the 14th when it is 03:00 on the 15th, so the first tab is
            // the 14th.
            var dayStart = DateTime.Now.AddHours(-5).Date.AddHours(5);

            host.Act("click 番組表");

            // The window must show two day tabs with the first one selected, the station ids in
            // the logo area in setting order, and a 23:00 hour cell in its colours, whose label is
            // on the line after its grid.
            var window = host.Screen().Split(Environment.NewLine).SkipWhile(l => !l.StartsWith("== window")).ToList();
            Assert.Equal(new[] { "TabItem > tab \"" + dayStart.ToString("MM月dd日(ddd)") + "\"", "TabItem - tab \"" + dayStart.AddDays(1).ToString("MM月dd日(ddd)") + "\"" },
                window.Where(l => l.Contains("TabItem")).Select(l => l.Trim()));
            Assert.Equal(new[] { "TextBlock \"TBS\"", "TextBlock \"QRR\"" }, window.SkipWhile(l => !l.Contains("LogoArea")).Where(l => l.Contains("TextBlock")).Take(2).Select(l => l.Trim()));
            Assert.Contains(window.Zip(window.Skip(1), (a, b) => a.Trim() + " " + b.Trim()), l => l == "Grid#LayoutRoot bg #FF521D6F TextBlock \"23:00\" fg #FFFFFFFF");
            Assert.Contains(window, l => l.Contains("ScheduleCheck") && l.Contains("TBS ナイトトーク"));

            // Hovering a programme fills ProgramInfo with its times, title and performers; the
            // second tab starts at 05:00.
            host.Act("hover TBS ナイトトーク");
            Assert.Contains("21:00 - 01:00: TBS ナイトトーク 月見 四郎", host.Line("ProgramInfo"));
            host.Act("select TimeTableTabs 1");
            Assert.NotNull(host.Line("\"05:00\""));

            // Loaded again, today's view hears its view model once, and a new drawing replaces the old.
            host.Act("select TimeTableTabs 0");
            var today = ((MainPageViewModel)((MainPage)host.Application.RootVisual).DataContext).TimeTableWindowVm.TimeTables[0];
            // Reads the PropertyChanged delegate by reflection to count the handlers whose target
            // is a TimeTableView; after a Reset one hour later there must still be 24 hour labels,
            // not those of two drawings.
            var handlers = ((Delegate)typeof(NotifyPropertyBase).GetField("PropertyChanged", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(today)).GetInvocationList();
            Assert.Single(handlers, h => h.Target is TimeTableView);
            host.Run(() => today.Reset(today.DTStart.AddHours(1)));
            Assert.Equal(24, host.Screen().Split(Environment.NewLine).Count(l => Regex.IsMatch(l, "TextBlock \"\\d\\d:00\" fg")));
            // Dragging the corner by 40 and 20 must give 680x500, and a 5000 drag to the right
            // leaves that size as it is.
            host.Act("drag ResizeThumbBottomRight 40 20");
            Assert.Contains("== window 680x500 ==", host.Screen());
            host.Act("drag ResizeThumbRight 5000 0");
            Assert.Contains("== window 680x500 ==", host.Screen());
            // Scrolling the timetable sideways moves the logo row by the same offset; pressing
            // ProgramInfo starts a window move that the host records, and X closes the window.
            host.Run(() => host.Find<System.Windows.Controls.ScrollViewer>("TimetableAreaSV").ScrollToHorizontalOffset(120));
            Assert.Equal(120, host.Find<System.Windows.Controls.ScrollViewer>("LogoAreaSV").HorizontalOffset);
            host.Act("press ProgramInfo");
            Assert.Equal("window moved by the user: window", host.Outside.Last());
            host.Act("click X");
            Assert.DoesNotContain("== window", host.Screen());
        }

        [Fact]
        public void ScheduledProgrammeTunesThePlayerThenMutesAtItsEnd()
        {
            // Checking 朝の番組 in the timetable tunes TBS at once; when the programme ends at 14, the
            // player must switch to mute within the 20-second wait.
            using (var server = AppSession.ServerWith(P("TBS", "朝の番組", -120, 14), P("TBS", "次の番組", 14, 120), P("QRR", "昼の番組", -120, 120)))
            {
                var host = AppSession.Start(server, true, AppSession.Setting("JP13", false, "TBS", "QRR")).StartPlayer();
                host.Act("click 番組表");

                host.Act("check 朝の番組 on");
                Assert.StartsWith("ListBoxItem > (TBS)", host.Line("ListBoxItem > ").Trim());
                Assert.Contains("player/TBS", host.Line("WebBrowserControl"));

                Assert.True(host.WaitUntil(() => host.Line("ListBoxItem > (ミュート)") != null, 20));
                Assert.Contains("player/_MUTE_", host.Line("WebBrowserControl"));
            }
        }

        [Fact]
        public void SettingsFromThePlayerOpenInTheUsersBrowser()
        {
            var host = AppSession.Start(true, AppSession.Setting("JP13", false, "TBS")).StartPlayer();

            // The settings open as a link in the user's browser, to radikobutton2 under the source
            // folder.
            host.Act("click 設定");

            Assert.Equal("open link: http://radio-mirror.example/radiko/radikobutton2", host.Outside.Last());
        }

        [Fact]
        public void WindowButtonsMinimizeDragAndClose()
        {
            var host = AppSession.Start(true, AppSession.Setting("JP13", false, "TBS")).StartPlayer();

            // Minimize sets the window state, pressing VersionText moves the main window, and the
            // close button ends the app with no failure. Out of the browser with no setting, the
            // setting page is 640x480, and btnClose ends it too.
            host.Act("click 最小化");
            Assert.Equal(System.Windows.WindowState.Minimized, host.Application.MainWindow.WindowState);
            host.Act("press VersionText");
            Assert.Equal("window moved by the user: main window", host.Outside.Last());
            host.Act("click PlayerCloseButton");
            Assert.True(host.Ended);
            Assert.Null(host.Failure);

            var setting = AppSession.Start(true);
            Assert.Equal(new[] { 640d, 480d }, new[] { setting.Application.MainWindow.Width, setting.Application.MainWindow.Height });
            setting.Act("click btnClose");
            Assert.True(setting.Ended);
        }

        [Fact]
        public void FailuresAreReported()
        {
            // Isolated storage that cannot be read: setting.xml leads to a socket.
            var marker = Guid.NewGuid() + ".marker";
            // Finds the store's folder on disk by creating a marker file and searching for it
            // under the local IsolatedStorage folder.
            AppSession.Store.CreateFile(marker).Dispose();
            var home = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "IsolatedStorage");
            var files = Path.GetDirectoryName(Directory.GetFiles(home, marker, SearchOption.AllDirectories).Single());
            AppSession.Store.DeleteFile(marker);
            // setting.xml is replaced by a symbolic link to a bound Unix socket, so reading it
            // fails and start-up shows the fatal error box; the link is removed while the socket
            // is still open.
            var socketPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N").Substring(0, 8) + ".sock");
            using (var socket = new Socket(AddressFamily.Unix, SocketType.Stream, ProtocolType.Unspecified))
            {
                socket.Bind(new UnixDomainSocketEndPoint(socketPath));
                var host = AppSession.Start(false, string.Empty);
                File.Delete(Path.Combine(files, "setting.xml"));
                File.CreateSymbolicLink(Path.Combine(files, "setting.xml"), socketPath);
                host = new Host(false, new Uri(AppSession.Source), UpdateCheck.None);
                host.Start(typeof(App));
                Assert.Contains(host.Outside, l => l.StartsWith("message box [fatal error]: 設定を保存する領域"));
                File.Delete(Path.Combine(files, "setting.xml"));
            }
            File.Delete(socketPath);

            // Any other exception during start-up: the store's folder is a file.
            Directory.Delete(files, true);
            // The finally removes this file, so later tests get a working store again.
            File.WriteAllText(files.TrimEnd('/'), string.Empty);
            try
            {
                var host = new Host(false, new Uri(AppSession.Source), UpdateCheck.None);
                host.Start(typeof(App));
                Assert.Contains(host.Outside, l => l.StartsWith("message box [System.IO.IOException]: "));
            }
            finally
            {
                File.Delete(files.TrimEnd('/'));
            }

            // An unhandled exception (saving where setting.xml is a folder) goes to the page's script,
            // and out of browser, where that call fails, it is swallowed.
            foreach (var outOfBrowser in new[] { false, true })
            {
                // Making setting.xml a folder makes the save throw, and in both modes the app
                // keeps running.
                var host = AppSession.Start(outOfBrowser);
                AppSession.Store.CreateDirectory("setting.xml");
                host.Act("click すべて追加");
                host.Act("click 保存");
                Assert.False(host.Ended);
                Assert.Equal(!outOfBrowser, host.Outside.Any(l => l.StartsWith("script: throw new Error(\"Unhandled Error in Silverlight Application ")));
            }
        }
    }
}
