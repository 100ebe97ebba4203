/*
 * Builds the service addresses from where the application package was loaded, and downloads XML
 * from them. The host and player addresses are worked out on first use and cached in static
 * fields; the portal and API roots are recomputed on every call. The two API methods add station
 * ids as path segments to the API root. LoadXml downloads asynchronously and hands the parsed root
 * element to the caller, or null on any failure.
 */
using System;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Linq;
using System.Windows;

using Zenvovan.RadikoButton.Resources;



namespace Zenvovan.RadikoButton
{
    class DataService
    {
        public static string HostUrl
        {
            get
            {
                if (string.IsNullOrEmpty(_hostUrl))
                {
                    // The source is lowercased before matching, so the prefix tests and the
                    // package name removal are case-insensitive, and the fallback result is
                    // lowercase too.
                    var source = Application.Current.Host.Source.ToString().ToLower();
                    if (source.StartsWith("http://www.radio-portal.example"))
                    {
                        _hostUrl = "http://www.radio-portal.example/radiko/";
                    }
                    else if (source.StartsWith("http://radio-mirror.example"))
                    {
                        _hostUrl = "http://radio-mirror.example/radiko/";
                    }
                    else
                    {
                        // For any other host, the package file name is removed from the source,
                        // which leaves the folder it was loaded from, trailing slash included.
                        _hostUrl = source.Replace("radikobutton.xap", string.Empty);
                    }
                }
                return _hostUrl;
            }
        }
        private static string _hostUrl;
        public static string SettingUrl
        {
            get
            {
                // The segment is appended with no separator; the two fixed host values already end
                // in a slash.
                return HostUrl + "radikobutton2";
            }
        }
        public static string PlayerUrl
        {
            get
            {
                if (string.IsNullOrEmpty(_playerUrl))
                {
                    var source = Application.Current.Host.Source.ToString().ToLower();
                    if (source.StartsWith("http://www.radio-portal.example"))
                    {
                        _playerUrl= "http://www.radio-portal.example/radiko/player";
                    }
                    else
                    {
                        // Every source not on the portal host, including a local or development
                        // host, uses the mirror player.
                        _playerUrl = "http://radio-mirror.example/radiko/player";
                    }
                }
                return _playerUrl;
            }
        }
        private static string _playerUrl;
        public static string PortalUrl
        {
            get
            {
                var source = Application.Current.Host.Source.ToString().ToLower();
                string root = "http://www.radio-portal.example";
                if (!source.StartsWith("http://www.radio-portal.example"))
                {
                    root = "http://radio-mirror.example";
                }
                // The version's dots become hyphens to form a path segment, so version 2.1.5 gives
                // "2-1-5".
                return string.Format("{0}/radiko/portal/{1}", root, App.Version.Replace('.', '-'));
            }
        }
        private string ApiRoot
        {
            get
            {
                string result;
                // Only a host address on the portal host uses the portal API; all others,
                // including the folder fallback, use the mirror API.
                if (DataService.HostUrl.StartsWith("http://www.radio-portal.example"))
                {
                    result = "http://www.radio-portal.example/api/xml/radio3";
                }
                else
                {
                    result = "http://radio-mirror.example/api/xml/radio3";
                }
                return result;
            }
        }
        public Uri GetStationsApi(string[] stationids)
        {
            var sb = new StringBuilder(ApiRoot);
            // Null or empty ids request the all-area listing; otherwise each id becomes its own
            // path segment, so ids X and Y give /stations/X/Y.
            if (stationids == null || stationids.Length == 0)
            {
                sb.Append("/area/all");
            }
            else
            {
                sb.Append("/stations");
                foreach (string id in stationids)
                {
                    sb.Append("/").Append(id);
                }
            }
            Uri url = new Uri(sb.ToString());
            return url;
        }
        public Uri GetProgramsApi(string[] stationids)
        {
            // Ids are appended the same way as for stations; an empty array gives a path ending in
            // /programs.
            var sb = new StringBuilder(ApiRoot).Append("/programs");
            foreach (string id in stationids)
            {
                sb.Append("/").Append(id);
            }
            return new Uri(sb.ToString());
        }
        public void LoadXml(Uri url, Action<XElement> downloadHanlder)
        {
            var wc = new WebClient();
            // The response body is decoded as UTF-8 regardless of what the server declares.
            wc.Encoding = Encoding.UTF8;
            wc.DownloadStringCompleted += (sender, e) =>
                {
                    // Cancellation and network errors reach the handler as null, as a parse
                    // failure does.
                    if (e.Cancelled)
                    {
                        downloadHanlder(null);
                        return;
                    }
                    if (e.Error != null)
                    {
                        downloadHanlder(null);
                        return;
                    }
                    XElement xml;
                    try
                    {
                        xml = XElement.Parse(e.Result);
                    }
                    catch
                    {
                        // The handler gets null when parsing fails; it is called once.
                        xml = null;
                    }
                    downloadHanlder(xml);
                };
            // This returns at once; the handler runs only when the download completes.
            wc.DownloadStringAsync(url);

        }
        
    }
}
