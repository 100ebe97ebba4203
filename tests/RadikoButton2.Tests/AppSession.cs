using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Net;
using System.Xml.Linq;
using Radio3;
using Silverlight;
using Xunit;
using Zenvovan.RadikoButton;

namespace RadikoButton2.Tests
{
    /// <summary>
    /// Starts App through the stand-in's Host as the plug-in does, with the API server replacement
    /// running in this process and the proxy setting pointing at it.
    /// </summary>
    internal static class AppSession
    {
        internal const string Source = "http://radio-mirror.example/radiko/radikobutton.xap";
        private static ApiServer _server;

        internal static IsolatedStorageFile Store
        {
            get { return IsolatedStorageFile.GetUserStoreForApplication(); }
        }

        /// <summary>Starts the app on the repository's data file, with that setting.xml saved (none if null).</summary>
        internal static Host Start(bool outOfBrowser, string setting = null, UpdateCheck update = UpdateCheck.None)
        {
            if (_server == null)
            {
                var dir = new DirectoryInfo(AppContext.BaseDirectory);
                while (!File.Exists(Path.Combine(dir.FullName, "stubs", "Radio3", "data.xml")))
                {
                    dir = dir.Parent;
                }
                _server = new ApiServer(Path.Combine(dir.FullName, "stubs", "Radio3", "data.xml"), 0);
            }
            return Start(_server, outOfBrowser, setting, update);
        }

        internal static Host Start(ApiServer server, bool outOfBrowser, string setting = null, UpdateCheck update = UpdateCheck.None)
        {
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + server.Port);
            if (Store.DirectoryExists("setting.xml"))
            {
                Store.DeleteDirectory("setting.xml");
            }
            Store.DeleteFile("setting.xml");
            if (setting != null)
            {
                using (var writer = new StreamWriter(Store.OpenFile("setting.xml", FileMode.Create)))
                {
                    writer.Write(setting);
                }
            }
            var host = new Host(outOfBrowser, new Uri(Source), update);
            host.Start(typeof(App));
            return host;
        }

        /// <summary>A saved setting with that area and those stations.</summary>
        internal static string Setting(string areaId, bool useMediaElement, params string[] stationIds)
        {
            return new XElement("Settings", new XElement("AreaId", areaId), new XElement("UseMediaElement", useMediaElement),
                new XElement("Stations", stationIds.Select(id => new XElement("Station", new XElement("Id", id))))).ToString();
        }

        internal static XElement ReadSetting()
        {
            using (var stream = Store.OpenFile("setting.xml", FileMode.Open))
            {
                return XElement.Load(stream);
            }
        }

        /// <summary>Plays the user's action, which must find what it acts on.</summary>
        internal static void Act(this Host host, string action)
        {
            Assert.Equal(string.Empty, host.Do(action));
        }

        /// <summary>The screen line that contains the text.</summary>
        internal static string Line(this Host host, string text)
        {
            return host.Screen().Split(Environment.NewLine).FirstOrDefault(l => l.Contains(text));
        }

        /// <summary>Out of browser: the home view's start button, then the player once the programmes are in.</summary>
        internal static Host StartPlayer(this Host host)
        {
            host.Act("click スタート");
            Assert.True(host.WaitUntil(() => !host.Line("TimetableButton").Contains("(disabled)")));
            return host;
        }

        /// <summary>
        /// An API server whose data has the stations TBS and QRR in Tokyo with these programmes, given as
        /// (station, title, start and end from now); the server dates them as times of day.
        /// </summary>
        internal static ApiServer ServerWith(params Tuple<string, string, double, double>[] programs)
        {
            var now = DateTime.Now;
            Func<double, string> time = seconds => now.AddSeconds(seconds).ToString("HH:mm:ss");
            var data = new XElement("Radio3", new XElement("Area", new XAttribute("Id", "JP13"), new XAttribute("AsciiName", "TOKYO"), new XAttribute("Name", "東京"),
                new[] { "TBS", "QRR" }.Select(id => new XElement("Station", new XAttribute("Id", id), new XAttribute("Name", id),
                    programs.Where(p => p.Item1 == id).Select(p => new XElement("Program", new XAttribute("Start", time(p.Item3)),
                        new XAttribute("End", time(p.Item4)), new XAttribute("Title", p.Item2)))))));
            var file = Path.GetTempFileName();
            data.Save(file);
            return new ApiServer(file, 0);
        }
    }
}
