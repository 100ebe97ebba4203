/*
 * Runs the Silverlight application: startup, shared state and periodic refresh. Startup loads the
 * saved settings, checks for an update when running out of browser, and then shows either the
 * setting page or the main page. A one-second timer, started in the constructor, raises
 * ApplicationTimerTicked on every tick. After the settings report a finished station load, the
 * next tick refreshes the radio programs once. RadioPrograms and Settings are created lazily on
 * first access, and each wires its events to this class at that moment: program readiness is
 * forwarded as RadioProgramLoadCompleted, and on-air changes are written onto the matching
 * settings station.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Security;
using System.Windows;
using System.Windows.Browser;
using System.Windows.Controls;
using Zenvovan.RadikoButton.Models;
using Zenvovan.RadikoButton.ViewModels;
using Zenvovan.RadikoButton.Views;
using System.Windows.Threading;
using Zenvovan.RadikoButton.Resources;
using System.IO.IsolatedStorage;
using System.Collections.Generic;
using System.Linq;

namespace Zenvovan.RadikoButton
{
    public partial class App : Application
    {
        /// <summary>
        /// Set by the settings' LoadStationCompleted handler and cleared by the timer tick, so each
        /// completed station load causes exactly one program refresh, up to a second later.
        /// </summary>
        private bool _isStationLoaded;
        /// <summary>
        /// Created here and started in the constructor, so it ticks for the whole life of the
        /// application, including before Startup has run.
        /// </summary>
        private DispatcherTimer _appTimer = new DispatcherTimer { Interval = new TimeSpan(0, 0, 1) };
        private AppSettings _settings;
        public AppSettings Settings
        {
            get
            {
                // The load handler is attached only when the instance is created, so it is
                // registered once no matter how often Settings is read.
                if (_settings == null)
                {
                    _settings = new AppSettings();
                    _settings.LoadStationCompleted += (s, e) =>
                        {
                            _isStationLoaded = true;
                        };

                }
                return _settings;
            }
        }

        private RadioPrograms _radioPrograms;
        public RadioPrograms RadioPrograms
        {
            get
            {
                if (_radioPrograms == null)
                {
                    _radioPrograms = new RadioPrograms();
                    _radioPrograms.PropertyChanged += (sender, e) =>
                    {
                        // Only the IsReady property is forwarded; every other property change from
                        // RadioPrograms is ignored here.
                        if (e.PropertyName == "IsReady")
                        {
                            OnRadioProgaramLoadCompleted();
                        }
                    };

                    _radioPrograms.ProgramOnAirChanged += (sender, e) =>
                    {
                        if (e.Program != null)
                        {
                            // The program is matched to a station by Id; a program whose station
                            // is not in the saved list is dropped.
                            var station = this.Settings.Stations.FirstOrDefault(s => e.Program.StationId == s.Id);
                            if (station != null)
                            {
                                station.OnAirProgram = e.Program;
                            }
                        }
                    };
                   
                }
                return _radioPrograms;
            }
        }
        private MainPage _mainPage;
        private Window _timeTableWindow;
        public Window TimeTableWindow
        {
            get
            {
                if (_timeTableWindow == null)
                {
                    TimeTableWindowView view = new TimeTableWindowView();
                    // Precondition: Startup must have built the main page, because _mainPage is
                    // only assigned in its main-page branch and its DataContext is cast to
                    // MainPageViewModel to reach the timetable view model.
                    view.DataContext = ((MainPageViewModel)_mainPage.DataContext).TimeTableWindowVm;
                    this._timeTableWindow = new Window()
                        {
                            Content = view,
                            WindowStyle = WindowStyle.None,
                            Width = view.Width,
                            Height = view.Height
                        };

                }
                return _timeTableWindow;
            }
        }

        public event EventHandler RadioProgramLoadCompleted;
        private void OnRadioProgaramLoadCompleted()
        {
            if (RadioProgramLoadCompleted != null)
            {
                RadioProgramLoadCompleted(this, new EventArgs());
            }
        }

        public event EventHandler ApplicationTimerTicked;
        private void OnApplicationTimerTicked()
        {
            if (this.ApplicationTimerTicked != null)
            {
                this.ApplicationTimerTicked(this, new EventArgs());
            }
        }
        public App()
        {
            this.Startup += this.Application_Startup;
            this.Exit += this.Application_Exit;
            this.UnhandledException += this.Application_UnhandledException;

            // The flag is cleared before the refresh starts, so a station load that is still
            // flagged does not restart the refresh each second; ApplicationTimerTicked is raised
            // on every tick either way.
            _appTimer.Tick += new EventHandler((sender, e) =>
            {
                if (_isStationLoaded)
                {
                    _isStationLoaded = false;
                    RadioPrograms.RefreshProgramsAsync(this.Settings.Stations);
                }
                this.OnApplicationTimerTicked();
            });
            _appTimer.Start();

            // A failure while loading the XAML is shown in a message box rather than thrown out of
            // the constructor.
            try
            {
                InitializeComponent();
            }
            catch (Exception ex)
            {
                this.ShowExceptionMessage(ex);
            }
        }



        public void ShowExceptionMessage(Exception ex)
        {
            // The message box shows the exception message followed by its stack trace, with the
            // exception type name as the caption.
            MessageBox.Show(ex.Message + "\n" + ex.StackTrace, ex.GetType().ToString(), MessageBoxButton.OK);
        }

        public void ReloadProgramsAsync(IEnumerable<Station> stations)
        {
            this.RadioPrograms.RefreshProgramsAsync(this.Settings.Stations);
        }
        
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            // Automatic zoom is turned off only when the operating system platform reports
            // Win32NT.
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
            {

                this.Host.Settings.EnableAutoZoom = false;

            }
            try
            {
                // Settings must be loaded before the root page is chosen, because that choice
                // reads AreaId.
                this.Settings.LoadSetting();

                if (this.IsRunningOutOfBrowser)
                {
                    
                    
                    // The handler is attached before CheckAndDownloadUpdateAsync is called so that
                    // the completion is not missed.
                    this.CheckAndDownloadUpdateCompleted += (s, ev) =>
                        {
                            
                            NotificationWindowViewModel notifyVm = null;

                            // 最新版に更新された
                            if (ev.UpdateAvailable)
                            {
                                notifyVm = new NotificationWindowViewModel()
                                {
                                    Message = Zenvovan.RadikoButton.Resources.Resources.NotifyMessageDownloadComplated,
                                    LinkText = Zenvovan.RadikoButton.Resources.Resources.LinkTextRadikoButton2Page,
                                    Url = new Uri(Zenvovan.RadikoButton.Resources.Resources.LinkRadikoButton2Page),
                                };
                            }
                            // 更新したが、Silverlightが古い場合
                            else if (ev.Error != null)
                            {
                                if (ev.Error is PlatformNotSupportedException)
                                {
                                    notifyVm = new NotificationWindowViewModel()
                                    {
                                        Message = Zenvovan.RadikoButton.Resources.Resources.SilverlightUpgradePageMessage,
                                        LinkText = Zenvovan.RadikoButton.Resources.Resources.LinkTextSilverlight5Page,
                                        Url = new Uri(Zenvovan.RadikoButton.Resources.Resources.LinkSilverlight5Page),
                                    };
                                }
                                else if (ev.Error is SecurityException)
                                {
                                    // A SecurityException means the update could not be applied
                                    // automatically, so the user is pointed to the manual update
                                    // page; any other error leaves notifyVm null and nothing is
                                    // shown.
                                    notifyVm = new NotificationWindowViewModel()
                                    {
                                        Message = Zenvovan.RadikoButton.Resources.Resources.ManualUpdateRequiredMessage,
                                        LinkText = Zenvovan.RadikoButton.Resources.Resources.LinkTextRadikoButton2UpdatePage,
                                        Url = new Uri(Zenvovan.RadikoButton.Resources.Resources.LinkRadikoButton2UpdatePage)
                                    };
                                }
                            }

                            if (notifyVm != null)
                            {
                                NotificationWindow notifyWindow = new NotificationWindow();
                                NotificationWindowView view = new NotificationWindowView();
                                notifyWindow.Content = view;
                                view.DataContext = notifyVm;
                                notifyWindow.Width = 400;
                                notifyWindow.Height = 100;
                                // The 400 by 100 notification is shown for 10000 milliseconds,
                                // that is ten seconds.
                                notifyWindow.Show(10000);
                            }
                        };
                    this.CheckAndDownloadUpdateAsync();

                }



                // The main page is used only when running out of browser and an area is stored.
                // For example, running in the browser with AreaId already set still opens the
                // setting page.
                if (string.IsNullOrEmpty(this.Settings.AreaId) || !this.IsRunningOutOfBrowser)
                {
                    SettingPageViewModel settingVm = new SettingPageViewModel();
                    this.RootVisual = new SettingPage() { DataContext = settingVm };
                }
                else
                {
                    this._mainPage = new MainPage()
                    {
                        DataContext = new MainPageViewModel()
                    };
                    this.RootVisual = _mainPage;
                }
            }
            catch (System.IO.IsolatedStorage.IsolatedStorageException)
            {
                // An isolated storage failure during loading gets a fixed message; any other
                // exception is shown with its stack trace.
                System.Windows.MessageBox.Show(Zenvovan.RadikoButton.Resources.Resources.ExMsgIsolatedStorageIsNotAvailable, "fatal error", MessageBoxButton.OK);
            }
            catch (Exception ex)
            {
                this.ShowExceptionMessage(ex);
            }
        }

        public void OpenTimetableView()
        {
            // The first call builds the window through TimeTableWindow. The view model is updated
            // before the window is made visible, so the timetable is already current when it
            // appears.
            TimeTableWindowView view = (TimeTableWindowView)TimeTableWindow.Content;
            ((TimeTableWindowViewModel)view.DataContext).Update();
            TimeTableWindow.Visibility = System.Windows.Visibility.Visible;
        }

        public static string Version
        {
            get
            {
                var assemblyName = new AssemblyName(Assembly.GetExecutingAssembly().FullName);
                return string.Format("{0}.{1}.{2}", assemblyName.Version.Major, assemblyName.Version.Minor, assemblyName.Version.Build);
            }
        }

        private void Application_Exit(object sender, EventArgs e)
        {

        }

        private void Application_UnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
        {
            // With no debugger attached, the exception is marked handled so the application keeps
            // running, and it is reported later through the dispatcher. With a debugger attached,
            // it is left unhandled.
            if (!Debugger.IsAttached)
            {
                e.Handled = true;
                Deployment.Current.Dispatcher.BeginInvoke(delegate() { ReportErrorToDOM(e); });
            }
        }

        private void ReportErrorToDOM(ApplicationUnhandledExceptionEventArgs e)
        {
            try
            {
                String errorMsg = e.ExceptionObject.Message + e.ExceptionObject.StackTrace;
                // Double quotes become single quotes and CRLF becomes a literal backslash-n, so
                // the text fits inside the double-quoted JavaScript string given to Eval; any
                // failure while reporting is swallowed.
                errorMsg = errorMsg.Replace('"', '\'').Replace("\r\n", @"\n");
                System.Windows.Browser.HtmlPage.Window.Eval("throw new Error(\"Unhandled Error in Silverlight Application " + errorMsg + "\");");
            }
            catch (Exception) { }
        }
    }
}
