/*
 * Backs the settings page, where the user picks a region and builds the list of station buttons.
 * The constructor requests the station XML and parses it into areas plus a map from each area to
 * its stations. It then selects the saved or default region, and the SelectedArea setter fills
 * AvailableStations from that map. Switches starts from the saved stations. The add, delete, save
 * and install commands edit Switches and App.Settings, and each change to Switches calls
 * RefreshCommand so their can-execute checks run again. Installing saves first, and IsInstalled is
 * re-announced whenever the application's install state changes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using Zenvovan.RadikoButton.Models;
using Zenvovan.RadikoButton.Views;
using Zenvovan.Toolkit.MVC;

namespace Zenvovan.RadikoButton.ViewModels
{
    public class SettingPageViewModel : ViewModelBase
    {
        #region 公開プロパティ

        /// <summary>
        /// 地域ビューを取得
        /// </summary>
        public ICollectionView Areas
        {
            get
            {
                // The view is created once over _areas and sorted ascending by the Area Sort
                // property. The sort applies only to the view, so _areas itself keeps XML order.
                if (_areaView == null)
                {
                    _areaView = new CollectionViewSource();
                    _areaView.Source = _areas;
                    _areaView.SortDescriptions.Add(new SortDescription("Sort", ListSortDirection.Ascending));
                }
                return _areaView.View;
            }
        }

        /// <summary>
        /// 利用可能な放送局リストを取得
        /// </summary>
        public ObservableCollection<Station> AvailableStations
        {
            get { return _stations; }
        }

        /// <summary>
        /// ユーザー追加した放送局リストを取得
        /// </summary>
        public ObservableCollection<StationViewModel> Switches
        {
            get { return _switches; }
        }

        /// <summary>
        /// コマンドを取得
        /// </summary>
        public ICommand AddAllCommand
        {
            get
            {
                var command = GetCommand("AddAllCommand", () =>
                {
                    return new DelegateCommand<object>(o =>
                    {
                        // Clearing first makes Switches equal the current region's station list in
                        // its order, dropping entries added from other regions. Each add raises
                        // CollectionChanged and so calls RefreshCommand.
                        Switches.Clear();
                        foreach (var item in AvailableStations)
                        {
                            var newItem = new StationViewModel(item);
                            Switches.Add(newItem);
                        }
                    }, o =>
                    {
                        // Disabled while the current region has no stations, for example before
                        // the XML has loaded or when no region is selected.
                        return AvailableStations.Any();
                    });
                });
                return command;
            }
        }

        /// <summary>
        /// コマンドを取得
        /// </summary>
        public ICommand AddStationCommand
        {
            get
            {
                var command = GetCommand("AddStationCommand", () =>
                {
                    return new DelegateCommand<object>(o =>
                    {
                        // A new wrapper is created, so the same Station ends up referenced from
                        // both lists.
                        if (SelectedStation != null)
                        {
                            var newItem = new StationViewModel(SelectedStation);
                            Switches.Add(newItem);
                        }
                    }, o =>
                    {
                        // Duplicates are blocked by station Id, not by reference. A station whose
                        // Id is already in Switches cannot be added again, even if it is listed
                        // under another region.
                        return SelectedStation != null && !Switches.Any(s => s.Station.Id == SelectedStation.Id);
                    });
                });
                return command;
            }
        }

        /// <summary>
        /// コマンドを取得
        /// </summary>
        public ICommand DeleteAllCommand
        {
            get
            {
                var command = GetCommand("DeleteAllCommand", () =>
                {
                    return new DelegateCommand<object>(o =>
                    {
                        Switches.Clear();
                    }, o =>
                    {
                        return Switches.Any();
                    });
                });
                return command;
            }
        }

        /// <summary>
        /// コマンドを取得
        /// </summary>
        public ICommand DeleteStationCommand
        {
            get
            {
                var command = GetCommand("DeleteStationCommand", () =>
                {
                    return new DelegateCommand<object>(o =>
                    {
                        // The removal raises CollectionChanged, which re-runs can-execute checks.
                        // After removing the last switch, Save, Install and DeleteAll become
                        // disabled.
                        if (SelectedSwitch != null)
                        {
                            Switches.Remove(SelectedSwitch);
                        }

                    }, o =>
                    {
                        return SelectedSwitch != null;
                    });
                });
                return command;
            }
        }

        /// <summary>
        /// コマンドを取得
        /// </summary>
        public ICommand SaveCommand
        {

            get
            {
                // The area id is written as the empty string when no region is selected. The
                // settings station list is then replaced with the Switches stations in display
                // order. SaveSetting runs last, so it persists both changes.
                Action<object> saveMethod = o =>
                {
                    var setting = ((App)Application.Current).Settings;
                    setting.AreaId = SelectedArea != null ? SelectedArea.Id : string.Empty;
                    setting.Stations.Clear();
                    foreach (var item in Switches)
                    {
                        setting.Stations.Add(item.Station);
                    }
                    setting.SaveSetting();
                };
                var command = GetCommand("SaveCommand", () =>
                {
                    return new DelegateCommand(saveMethod, o =>
                    {
                        // An empty button list cannot be saved through the command.
                        return this.Switches.Any();
                    });
                });
                return command;
            }
        }

        /// <summary>
        /// コマンドを取得
        /// </summary>
        public ICommand InstallCommand
        {
            get
            {
                var command = GetCommand("InstallCommand", () =>
                {
                    return new DelegateCommand(o =>
                    {
                        // SaveCommand is executed directly, without its can-execute check.
                        // InstallCommand's own check already requires Switches to be non-empty, so
                        // the same condition holds.
                        this.SaveCommand.Execute(null);
                        Application.Current.Install();
                    }, o =>
                    {
                        // Install is enabled only while the application is NotInstalled and at
                        // least one switch exists.
                        return Switches.Any() && Application.Current.InstallState == System.Windows.InstallState.NotInstalled;
                    });
                });
                return command;
            }
        }

        /// <summary>
        /// このアプリケーションがインストール済みかを取得
        /// </summary>
        public bool IsInstalled
        {
            get
            {
                // Installing counts as installed, so the page shows the installed state while an
                // install is still in progress.
                return Application.Current.InstallState == InstallState.Installed
                    || Application.Current.InstallState == InstallState.Installing;
            }
        }

        /// <summary>
        /// SettingOptionCommandを取得
        /// </summary>
        public ICommand SettingOptionCommand
        {
            get
            {
                var command = GetCommand("SettingOptionCommand", () =>
                {
                    return new DelegateCommand((o) =>
                    {
                        // The dialog edits a copy of UseMediaElement in its own view model. The
                        // setting is written only from the Closed handler, and only when
                        // DialogResult is true, so cancelling leaves it unchanged.
                        var vm = new SettingOptionViewModel() 
                        { 
                            UseMediaElemet = ((App)Application.Current).Settings.UseMediaElement
                        };
                        var dlg = new SettingOptionDialog() { DataContext = vm };
                        dlg.Closed += (sender, e) =>
                        {
                            if (dlg.DialogResult == true)
                            {
                                ((App)Application.Current).Settings.UseMediaElement = vm.UseMediaElemet;
                            }
                        };
                        // Show does not block, which is why the result is handled in the Closed
                        // event rather than after this call.
                        dlg.Show();
                    }, _ =>
                    {
                        return true;
                    });
                });
                return command;
            }
        }

        /// <summary>
        /// 地域ビューを取得
        /// </summary>
        public Area SelectedArea
        {
            get { return _selectedArea; }
            set
            {
                // There is no equality check, so every assignment, even of the same area, rebuilds
                // AvailableStations before notifying. Assigning null leaves the previous station
                // list in place.
                _selectedArea = value;
                ResetStation(value);
                SendPropertyChanged("SelectedArea");
            }
        }

        /// <summary>
        /// 放送局を取得
        /// </summary>
        public Station SelectedStation
        {
            get { return _selectedStation; }
            set
            {
                if (_selectedStation != value)
                {
                    _selectedStation = value;
                    SendPropertyChanged("SelectedStation");
                }
            }
        }

        /// <summary>
        /// ユーザー選択された放送局を取得
        /// </summary>
        public StationViewModel SelectedSwitch
        {
            get { return _selectedSwitch; }
            set
            {
                if (_selectedSwitch != value)
                {
                    _selectedSwitch = value;
                    SendPropertyChanged("SelectedSwitch");
                }
            }
        }
        #endregion

        #region 非公開フィールド

        CollectionViewSource _areaView;
        Area _selectedArea;
        Station _selectedStation;
        StationViewModel _selectedSwitch;
        InformationViewModel _informationViewModel;

        /// <summary>
        /// Filled in the XML callback with one entry per parsed Area instance. ResetStation looks
        /// areas up by those instances, and only entries taken from Areas are guaranteed to be
        /// keys.
        /// </summary>
        Dictionary<Area, List<Station>> _stationMap = new Dictionary<Area, List<Station>>();
        ObservableCollection<Area> _areas = new ObservableCollection<Area>();
        ObservableCollection<Station> _stations = new ObservableCollection<Station>();
        ObservableCollection<StationViewModel> _switches = new ObservableCollection<StationViewModel>();
        /// <summary>
        /// InformationViewModelを取得
        /// </summary>
        public InformationViewModel InformationViewModel
        {
            get
            {
                if (_informationViewModel == null)
                {
                    _informationViewModel = new InformationViewModel();
                }
                return _informationViewModel;
            }
        }
        #endregion

        #region 非公開メソッド

        /// <summary>
        /// 地域に紐づく放送局データリストを作成する
        /// </summary>
        /// <param name="area"></param>
        void ResetStation(Area area)
        {
            // Precondition: a non-null area must be a key of _stationMap, or the indexer throws
            // KeyNotFoundException. The list is cleared and refilled in the map's order.
            if (area != null)
            {
                AvailableStations.Clear();
                //放送局一覧の作成
                var stations = _stationMap[area];
                foreach (var item in stations)
                {
                    AvailableStations.Add(item);
                }
            }
        }
        #endregion

        #region 公開メソッド

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public SettingPageViewModel()
        {
            this.IsForceRefreshCommand = true;
            #region 地域・放送局構成ファイルの読み込み(※コンストラクタ内で行います。)
            var service = new DataService();
            var url = service.GetStationsApi(null);
            // Area elements are read only as direct children of the root, while Station elements
            // are found at any depth below each Area. The root's namespace is applied so that
            // names match when the document uses a default namespace.
            service.LoadXml(url, xml =>
            {
                try
                {
                    // When xml is null, parsing is skipped but region selection still runs. The
                    // map is then empty, so SelectedArea becomes null.
                    if (xml != null)
                    {
                        //名前空間の設定
                        var ns = xml.Name.Namespace;

                        _stationMap.Clear();

                        //一時変数
                        var areaElems = xml.Elements(ns + "Area");
                        //XML文書を解析しながら、地域、放送局のリストを作り上げます
                        foreach (var areaElem in areaElems)
                        {
                            // Each area goes into both _areas, which feeds the sorted view, and
                            // _stationMap, which feeds the station list, so every area in the view
                            // has a map entry.
                            var area = Area.LoadFromXml(areaElem);
                            _areas.Add(area);
                            _stationMap[area] = new List<Station>();
                            var stationElems = areaElem.Descendants(ns + "Station");
                            foreach (var stationElem in stationElems)
                            {
                                var station = Station.CreateFromXml(stationElem);
                                _stationMap[area].Add(station);
                            }
                        }
                    }
                    // Without a saved region (none, or the empty id saved with no region), JP13 is
                    // used; it only takes effect if the XML contains an area with that id,
                    // otherwise SelectedArea stays null.
                    var areaid = ((App)Application.Current).Settings.AreaId;
                    areaid = string.IsNullOrEmpty(areaid) ? "JP13" : areaid; //東京
                    // Assigning through the property, not the field, is what runs ResetStation and
                    // fills AvailableStations.
                    this.SelectedArea = _stationMap.Keys.FirstOrDefault(k => k.Id == areaid);

                    // Refresh reapplies the sort after the areas were added. SendPropertyChanged
                    // with null signals that every property may have changed, so all bindings
                    // re-read.
                    this.Areas.Refresh();
                    this.SendPropertyChanged(null);
                }
                catch (Exception ex)
                {
                    ((App)Application.Current).ShowExceptionMessage(ex);
                }
            });
            #endregion

            #region 現在の放送局をリストにセットする

            // Switches is filled before CollectionChanged is subscribed, so these initial adds do
            // not trigger RefreshCommand.
            var stations = ((App)Application.Current).Settings.Stations;
            foreach (var item in stations)
            {
                Switches.Add(new StationViewModel(item));
            }
            Switches.CollectionChanged += Switches_CollectionChanged;

            #endregion

            this.InformationViewModel.UpdateInformation();

            // IsInstalled has no setter, so this handler is what keeps its binding current when
            // installation starts or finishes.
            Application.Current.InstallStateChanged += (s, e) =>
            {
                this.SendPropertyChanged("IsInstalled");
            };
        }
        #endregion

        /// <summary>
        /// Any add, remove or clear of Switches re-evaluates the commands whose can-execute depends
        /// on its contents.
        /// </summary>
        private void Switches_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            RefreshCommand();
        }
    }
}
