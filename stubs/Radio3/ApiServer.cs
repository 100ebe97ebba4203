// Replacement for the app's XML API server: answers /api/xml/radio3/... for any host name from a data
// file, on a local port that the app's requests reach through the HTTP proxy setting.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace Radio3
{
    public class ApiServer : IDisposable
    {
        private const string ApiPath = "/api/xml/radio3/";
        private readonly XElement _data;
        private readonly HttpListener _listener = new HttpListener();

        /// <summary>Reads the data file and listens on the port (0: a free one).</summary>
        public ApiServer(string dataFile, int port)
        {
            _data = XElement.Load(dataFile);
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            this.Port = port;
            // A wildcard prefix: the requests come through the proxy setting with the app's own host names.
            _listener.Prefixes.Add("http://*:" + port + "/");
            _listener.Start();
            new Thread(this.Serve) { IsBackground = true }.Start();
        }

        public int Port { get; private set; }

        public static void Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: Radio3 DATA.xml [PORT]");
                Environment.Exit(2);
            }
            var server = new ApiServer(args[0], args.Length > 1 ? int.Parse(args[1], CultureInfo.InvariantCulture) : 0);
            Console.WriteLine("listening on " + server.Port);
            Thread.Sleep(Timeout.Infinite);
        }

        private void Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (HttpListenerException)
                {
                    return;
                }
                catch (ObjectDisposedException)
                {
                    return;
                }
                var answer = this.Answer(context.Request.Url.AbsolutePath, DateTime.Now);
                var body = Encoding.UTF8.GetBytes(answer == null ? "Not Found" : answer.ToString());
                context.Response.StatusCode = answer == null ? 404 : 200;
                context.Response.ContentType = answer == null ? "text/plain" : "text/xml; charset=utf-8";
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        }

        /// <summary>The XML for an API path, or null for a path it does not serve.</summary>
        public XElement Answer(string path, DateTime now)
        {
            if (!path.StartsWith(ApiPath, StringComparison.Ordinal))
            {
                return null;
            }
            var words = path.Substring(ApiPath.Length).Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            var ids = words.Skip(1).ToList();
            if (words.Length == 2 && words[0] == "area" && words[1] == "all")
            {
                return new XElement("Areas", _data.Elements("Area").Select(a => new XElement("Area",
                    new XElement("Id", (string)a.Attribute("Id")),
                    new XElement("AsciiName", (string)a.Attribute("AsciiName")),
                    new XElement("Name", (string)a.Attribute("Name")),
                    a.Elements("Station").Select(StationXml))));
            }
            if (words.Length > 1 && words[0] == "stations")
            {
                return new XElement("Stations", this.Stations(ids).Select(StationXml));
            }
            if (words.Length > 1 && words[0] == "programs")
            {
                // A broadcast day starts at 05:00: the one that holds now, and the next.
                var dayStart = now.AddHours(-5).Date.AddHours(5);
                var programs = new List<XElement>();
                foreach (var station in this.Stations(ids))
                {
                    for (int day = 0; day < 2; day++)
                    {
                        foreach (var program in station.Elements("Program"))
                        {
                            var start = OnDay(dayStart.AddDays(day), (string)program.Attribute("Start"));
                            var end = OnDay(dayStart.AddDays(day), (string)program.Attribute("End"));
                            programs.Add(new XElement("RadioProgram",
                                new XElement("StationId", (string)station.Attribute("Id")),
                                new XElement("Title", (string)program.Attribute("Title")),
                                new XElement("Performer", (string)program.Attribute("Performer")),
                                new XElement("StartTime", start.ToString("s", CultureInfo.InvariantCulture)),
                                new XElement("EndTime", (end <= start ? end.AddDays(1) : end).ToString("s", CultureInfo.InvariantCulture)),
                                new XElement("Link", (string)program.Attribute("Link"))));
                        }
                    }
                }
                return new XElement("RadioPrograms", programs);
            }
            return null;
        }

        /// <summary>The stations of those ids that the data knows, in the order asked.</summary>
        private IEnumerable<XElement> Stations(IEnumerable<string> ids)
        {
            var known = _data.Elements("Area").Elements("Station").ToList();
            return ids.Select(id => known.FirstOrDefault(s => (string)s.Attribute("Id") == id)).Where(s => s != null);
        }

        private static XElement StationXml(XElement station)
        {
            return new XElement("Station",
                new[] { "Id", "Name", "Type", "LogoSmall", "Link", "AsxUrl" }
                    .Where(name => station.Attribute(name) != null)
                    .Select(name => new XElement(name, (string)station.Attribute(name))));
        }

        /// <summary>A time of day on the broadcast day that starts at dayStart (times before 05:00 fall after midnight).</summary>
        private static DateTime OnDay(DateTime dayStart, string timeOfDay)
        {
            var time = TimeSpan.Parse(timeOfDay, CultureInfo.InvariantCulture);
            return dayStart.Date.Add(time) < dayStart ? dayStart.Date.AddDays(1).Add(time) : dayStart.Date.Add(time);
        }

        public void Dispose()
        {
            _listener.Close();
        }
    }
}
