/*
 * Holds the user's persisted settings: the media element option, the area id and the station list,
 * kept as an XML file in isolated storage. LoadSetting reads the file and then sets a flag that
 * SaveSetting checks, so a save before the first load writes nothing. ReloadStationsAsync fetches
 * fresh data for the stored station ids through DataService. It updates the stations that match,
 * removes the ones missing from the response, and saves. After that it runs the caller's callback
 * and raises LoadStationCompleted, which App uses to schedule a program refresh.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.IO;
using System.IO.IsolatedStorage;
using System.Xml.Linq;
using Zenvovan.Toolkit.MVC;
using Zenvovan.RadikoButton.Models;
using System.Windows;

namespace Zenvovan.RadikoButton
{
    public class AppSettings : NotifyPropertyBase
    {
        private const string _settingFile = "setting.xml";

        private bool _useMediaElement;
        public bool UseMediaElement
        {
            get { return _useMediaElement; }
            set
            {
                // A change notification is raised only when the value actually differs.
                if (_useMediaElement != value)
                {
                    _useMediaElement = value;
                    SendPropertyChanged("UseMediaElement");
                }
            }
        }
        private string _areaid;
        public string AreaId
        {
            get { return _areaid; }
            set
            {
                if (_areaid != value)
                {
                    _areaid = value;
                    SendPropertyChanged("AreaId");
                }
            }
        }

        private ObservableCollection<Station> _stations;
        public ObservableCollection<Station> Stations
        {
            get
            {
                // Created on first access, so Stations is never null.
                if (_stations == null)
                {
                    _stations = new ObservableCollection<Station>();
                }
                return _stations;
            }
        }
        /// <summary>
        /// Set at the end of LoadSetting even when the file is missing or fails to parse, because
        /// the catch block swallows errors.
        /// </summary>
        private bool _isLoadSucceed;
        public event EventHandler LoadStationCompleted;
        protected virtual void OnLoadStationCompleted()
        {
            if (LoadStationCompleted != null)
            {
                LoadStationCompleted(this, new EventArgs());
            }
        }
        public AppSettings()
        {
            this.UseMediaElement = false;
        }

        public void LoadSetting()
        {
            // When no file exists, the defaults remain: UseMediaElement false, AreaId null and no
            // stations.
            using (var storage = IsolatedStorageFile.GetUserStoreForApplication())
            {
                if (storage.FileExists(_settingFile))
                {
                    using (var stream = storage.OpenFile(_settingFile, FileMode.Open))
                    {
                        // Any exception while reading is ignored; values assigned before it keep
                        // what they were given.
                        try
                        {
                            var xml = XElement.Load(stream);
                            bool useMediaElement = false;
                            // A missing or non-boolean element leaves useMediaElement false,
                            // because casting a null element to string gives null and TryParse
                            // then fails.
                            bool.TryParse((string)xml.Element("UseMediaElement"), out useMediaElement);
                            this.UseMediaElement = useMediaElement;
                            // A missing AreaId element yields null, which App treats as no area
                            // and answers by showing the setting page.
                            this.AreaId = (string)xml.Element("AreaId");
                            var xmlStations = xml.Element("Stations");
                            if (xmlStations != null)
                            {
                                var query = xmlStations.Elements("Station");
                                foreach (var xmlStation in query)
                                {
                                    // Stations that CreateFromXml returns as null are skipped; the
                                    // rest are appended to the current collection.
                                    var station = Station.CreateFromXml(xmlStation);
                                    if (station != null)
                                    {
                                        this.Stations.Add(station);
                                    }
                                }
                            }
                        }
                        catch
                        {
                        }
                    }
                }
            }
            _isLoadSucceed = true;
        }

        public void ReloadStationsAsync(Action completedUpdate)
        {
            // With no stored stations, nothing is requested, and neither the callback nor
            // LoadStationCompleted is ever raised.
            if (Stations.Count > 0)
            {
                var ids = Stations.Select(s => s.Id).ToArray();
                DataService ds = new DataService();
                Uri uri = ds.GetStationsApi(ids);
                ds.LoadXml(uri, (xml =>
                    {
                        // A null result (a cancelled download, a network error or unparsable XML)
                        // ends the update early, with no changes, no save, no callback and no
                        // event.
                        if (xml == null)
                        {
                            return;
                        }

                        // Station elements are looked up in the root's own namespace, so a
                        // response with a default namespace still matches.
                        XNamespace ns = xml.Name.Namespace;
                        var x = xml.Elements(ns + "Station");

                        var newlist = new List<Station>();
                        foreach (var item in x)
                        {
                            var newstation = Station.CreateFromXml(item);
                            newlist.Add(newstation);
                        }

                        // Each fetched station is copied into the stored station with the same Id;
                        // fetched stations not already stored are not added.
                        newlist.ForEach(s =>
                        {
                            var station = this.Stations.FirstOrDefault(t => t.Id == s.Id);
                            if (station != null)
                            {
                                station.CheckAndCopy(s);
                            }
                        });

                        // Stored stations absent from the response are removed. For example,
                        // stored A, B, C and a response of A, C removes B. ToList takes a snapshot
                        // first, because removing while enumerating the same collection would
                        // throw.
                        var removelist = this.Stations.Where(s => newlist.FirstOrDefault(t => t.Id == s.Id) == null).ToList();
                        foreach (Station s in removelist)
                        {
                            this.Stations.Remove(s);
                        }

                        // The save happens before the callback and the event, so listeners see the
                        // stored file already updated.
                        this.SaveSetting();

                        if (completedUpdate != null)
                        {
                            completedUpdate();
                        }
                        this.OnLoadStationCompleted();

                    }));

            }

        }

        public void SaveSetting()
        {
            // Until LoadSetting has run, the stored file is left untouched, so the defaults cannot
            // overwrite it.
            if (!_isLoadSucceed)
            {
                return;
            }
            using (var storage = IsolatedStorageFile.GetUserStoreForApplication())
            {
                // FileMode.Create replaces any existing file with the new content.
                using (var stream = storage.OpenFile(_settingFile, System.IO.FileMode.Create))
                {
                    var xml = new XElement("Settings");
                    // With a null AreaId, only an empty Settings element is written, so the media
                    // element option and the stations are not stored.
                    if (this.AreaId != null)
                    {
                        xml.Add(new XElement("AreaId", this.AreaId));
                        xml.Add(new XElement("UseMediaElement", this.UseMediaElement));
                        var xmlStations = new XElement("Stations");
                        xml.Add(xmlStations);
                        foreach (Station s in this.Stations)
                        {
                            xmlStations.Add(s.ToXElement());
                        }
                    }

                    xml.Save(stream);
                }
            }
        }
    }
}
