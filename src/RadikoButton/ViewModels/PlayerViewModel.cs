/*
 * Backs the player screen: it builds the list of station buttons, keeps the selected button in
 * step with the program the app reports as playing, and enables the timetable command once program
 * data has loaded. The constructor wires three things to the App object. A load-completed handler
 * sets IsTimetableReady and calls RefreshCommand. An asynchronous station reload has a callback
 * that fills Stations with a mute entry first. A RadioPrograms property-change handler maps
 * CurrentPlayingProgram to a button. Commands are obtained through GetCommand under their names
 * and built from DelegateCommand.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Zenvovan.RadikoButton.Models;
using Zenvovan.Toolkit.Controls;
using Zenvovan.Toolkit.MVC;

namespace Zenvovan.RadikoButton.ViewModels
{
    public class PlayerViewModel : ViewModelBase
    {

        #region 定数

        /// <summary>
        /// SelectedStationプロパティ名
        /// </summary>
        public const string PropNameSelectedStation = "SelectedStation";

        /// <summary>
        /// StationCountプロパティ名
        /// </summary>
        public const string PropNameStationCount = "StationCount";

        /// <summary>
        /// IsTimetableReadyプロパティ名
        /// </summary>
        public const string PropNameIsTimetableReady = "IsTimetableReady";
        #endregion

        #region 公開プロパティ

        /// <summary>
        /// Appを取得
        /// </summary>
        private App _myApp
        {
            // The cast means this view model only works inside the App application type; any other
            // Application.Current makes every use throw InvalidCastException.
            get { return (App)Application.Current; }
        }

        /// <summary>
        /// 放送局一覧を取得
        /// </summary>
        public ObservableCollection<StationViewModel> Stations
        {
            get { return _stations; }
        }

        /// <summary>
        /// 選択中のStationを取得・設定
        /// </summary>
        public StationViewModel SelectedStation
        {
            get { return _selectedStation; }
            set
            {
                // The equality check skips notification when the same button is assigned again,
                // for example when the playing program changes but stays on the same station.
                if (_selectedStation != value)
                {
                    _selectedStation = value;
                    // A null selection is announced too, so the view clears its highlight.
                    SendPropertyChanged(PropNameSelectedStation);
                }
            }
        }

        /// <summary>
        /// ナビゲーション先を取得・設定
        /// </summary>
        public string NavigateUrl
        {
            get { return _navigateUrl; }
            set
            {
                if (_navigateUrl != value)
                {
                    _navigateUrl = value;
                    SendPropertyChanged("NavigateUrl");
                }
            }
        }

        /// <summary>
        /// インフォメーションビューモデルを取得
        /// </summary>
        public InformationViewModel InformationViewModel
        {
            get
            {
                // Created on first access; the constructor reads it, so it already exists once
                // construction finishes.
                if (_informationViewModel == null)
                {
                    _informationViewModel = new InformationViewModel();
                }
                return _informationViewModel;
            }
        }

        /// <summary>
        /// 放送局数を取得
        /// </summary>
        public int StationCount
        {
            get { return _stationCount; }
            set
            {
                if (_stationCount != value)
                {
                    _stationCount = value;
                    SendPropertyChanged(PropNameStationCount);
                }
            }
        }

        /// <summary>
        /// タイムテーブルが選択できるかどうかを取得
        /// </summary>
        public bool IsTimetableReady
        {
            get { return _isTimetableReady; }
            set
            {
                if (_isTimetableReady != value)
                {
                    _isTimetableReady = value;
                    SendPropertyChanged(PropNameIsTimetableReady);
                }
            }
        }
        #endregion

        #region 非公開フィールド

        ObservableCollection<StationViewModel> _stations = new ObservableCollection<StationViewModel>();
        StationViewModel _selectedStation;
        string _navigateUrl;
        InformationViewModel _informationViewModel;
        int _stationCount;
        bool _isTimetableReady;
        #endregion

        #region 公開メソッド

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public PlayerViewModel()
        {
            // _isTimetableReady already defaults to false, so this raises no notification. It
            // documents that OpenTimetableCommand stays disabled until the load-completed event
            // fires.
            IsTimetableReady = false;
            _myApp.RadioProgramLoadCompleted += (sender, e) =>
            {
                // The flag is set before RefreshCommand because the timetable command's
                // can-execute reads IsTimetableReady.
                IsTimetableReady = true;
                RefreshCommand();
            };

            var appSetteings = ((App)Application.Current).Settings;
            // The callback puts the mute entry at index 0, ahead of the saved stations in their
            // saved order.
            appSetteings.ReloadStationsAsync(() =>
            {
                Stations.Add(new StationViewModel(Station.CreateMute()));
                foreach (var item in appSetteings.Stations)
                {
                    Stations.Add(new StationViewModel(item));
                }
                // Set once after all adds, so it counts the mute entry too: five saved stations
                // give a StationCount of 6.
                StationCount = Stations.Count;
            });
            // The handler receives every RadioPrograms property change and acts only on
            // CurrentPlayingProgram.
            _myApp.RadioPrograms.PropertyChanged += (sender, e) =>
            {
                var programs = sender as RadioPrograms;
                if (programs == null)
                {
                    return;
                }
                if (e.PropertyName == "CurrentPlayingProgram")
                {
                    var currentProg = programs.CurrentPlayingProgram;
                    if (currentProg == null)
                    {
                        // With no playing program, the mute button is selected. If the station
                        // reload has not filled Stations yet, FirstOrDefault gives null.
                        SelectedStation = Stations.FirstOrDefault(s => s.Station.IsMute);
                        return;
                    }
                    // If no button matches the station id, FirstOrDefault yields null, and no
                    // button stays selected.
                    SelectedStation = Stations.FirstOrDefault(s => s.Station.Id == currentProg.StationId);
                }
            };
            // The information panel is updated once here at construction.
            InformationViewModel.UpdateInformation();
        }
        #endregion

        #region コマンド

        /// <summary>
        /// OpenTimetableChommand
        /// </summary>
        void OpenTimetable()
        {
            // Opens the timetable view through the App; this is the same call
            // OpenTimetableCommand's action makes.
            _myApp.OpenTimetableView();
        }

        /// <summary>
        /// OpenSettingCommandを取得
        /// </summary>
        public ICommand OpenSettingCommand
        {
            get
            {
                var command = GetCommand("OpenSettingCommand", () =>
                {
                    return new DelegateCommand((o) =>
                    {
                        // Each execution opens a new BrowserWindow pointed at
                        // DataService.SettingUrl.
                        var dlg = new BrowserWindow();
                        dlg.Navigate(new Uri(DataService.SettingUrl), null);
                    });
                });
                return command;
            }
        }

        /// <summary>
        /// OpenTimetableCommandを取得
        /// </summary>
        public ICommand OpenTimetableCommand
        {
            get
            {
                var command = GetCommand("OpenTimetableCommand", () =>
                {
                    return new DelegateCommand((o) =>
                    {
                        ((App)Application.Current).OpenTimetableView();
                    }, (o) =>
                    {
                        // Stays false until the RadioProgramLoadCompleted handler flips
                        // IsTimetableReady, so the timetable cannot open before programs are
                        // loaded.
                        return IsTimetableReady;
                    });
                });
                return command;
            }
        }
        #endregion
    }
}
