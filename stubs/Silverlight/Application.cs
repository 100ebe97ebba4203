// Stand-in for the Silverlight runtime: the application object, install and update, and windows.
using System;
using System.Security;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Threading;

namespace System.Windows
{
    /// <summary>
    /// Silverlight's InstallState also has InstallFailed; this stub never reports a failed install.
    /// </summary>
    public enum InstallState
    {
        NotInstalled,
        Installing,
        Installed,
    }

    /// <summary>
    /// Silverlight's WindowState also has Maximized, which this stub lacks.
    /// </summary>
    public enum WindowState
    {
        Normal,
        Minimized,
    }

    /// <summary>
    /// Silverlight's WindowStyle also has BorderlessRoundCornersWindow, which this stub lacks.
    /// </summary>
    public enum WindowStyle
    {
        SingleBorderWindow,
        None,
    }

    public class StartupEventArgs : EventArgs
    {
    }

    public delegate void StartupEventHandler(object sender, StartupEventArgs e);

    public class ApplicationUnhandledExceptionEventArgs : EventArgs
    {
        public ApplicationUnhandledExceptionEventArgs(Exception ex, bool handled)
        {
            this.ExceptionObject = ex;
            this.Handled = handled;
        }

        public Exception ExceptionObject { get; set; }
        public bool Handled { get; set; }
    }

    public class CheckAndDownloadUpdateCompletedEventArgs : EventArgs
    {
        internal CheckAndDownloadUpdateCompletedEventArgs(bool updateAvailable, Exception error)
        {
            this.UpdateAvailable = updateAvailable;
            this.Error = error;
        }

        public bool UpdateAvailable { get; private set; }
        public Exception Error { get; private set; }
    }

    public delegate void CheckAndDownloadUpdateCompletedEventHandler(object sender, CheckAndDownloadUpdateCompletedEventArgs e);

    public class Application
    {
        private readonly ResourceDictionary _resources = new ResourceDictionary();
        private UIElement _rootVisual;

        public Application()
        {
            Current = this;
            var host = Silverlight.Host.Current;
            this.Host = new SilverlightHost(host == null ? new Uri("http://localhost/ClientBin/app.xap") : host.Source);
            this.IsRunningOutOfBrowser = host != null && host.OutOfBrowser;
            this.InstallState = this.IsRunningOutOfBrowser ? InstallState.Installed : InstallState.NotInstalled;
            if (this.IsRunningOutOfBrowser)
            {
                this.MainWindow = new Window(true) { Width = 400, Height = 300 };
            }
        }

        public static Application Current { get; private set; }

        public event StartupEventHandler Startup;
        public event EventHandler Exit;
        public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;
        public event EventHandler InstallStateChanged;
        public event CheckAndDownloadUpdateCompletedEventHandler CheckAndDownloadUpdateCompleted;

        public ResourceDictionary Resources
        {
            get { return _resources; }
        }

        public SilverlightHost Host { get; private set; }

        public bool IsRunningOutOfBrowser { get; private set; }

        public Window MainWindow { get; private set; }

        public InstallState InstallState { get; private set; }

        /// <summary>The page shown in the plug-in, or in the main window out of browser.</summary>
        public UIElement RootVisual
        {
            get { return _rootVisual; }
            set
            {
                _rootVisual = value;
                var element = value as FrameworkElement;
                if (element != null)
                {
                    // Loaded is raised here at once, while the root is being set, where
                    // Silverlight raises it later, after the element has joined the live tree.
                    element.RaiseLoaded();
                }
            }
        }

        public static void LoadComponent(object component, Uri resourceLocator)
        {
            XamlLoader.Load(component, resourceLocator);
        }

        /// <summary>The user agrees to install: Installing now, Installed once the install is done.</summary>
        public bool Install()
        {
            // Silverlight installs only when called from a handler of a user-initiated input event
            // and after a consent prompt. This stub checks neither, always returns true and
            // reaches Installed on the next dispatcher turn.
            if (this.InstallState != InstallState.NotInstalled)
            {
                throw new InvalidOperationException("The application is already installed.");
            }
            this.SetInstallState(InstallState.Installing);
            Deployment.Current.Dispatcher.BeginInvoke(() => this.SetInstallState(InstallState.Installed));
            return true;
        }

        private void SetInstallState(InstallState state)
        {
            this.InstallState = state;
            if (this.InstallStateChanged != null)
            {
                this.InstallStateChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>Answers what the host was told about updates.</summary>
        public void CheckAndDownloadUpdateAsync()
        {
            // No download happens here: the result comes from the Update value that the host was
            // given. The error types match those that Silverlight reports for an update that needs
            // a newer runtime or more trust.
            var update = Silverlight.Host.Current == null ? Silverlight.UpdateCheck.None : Silverlight.Host.Current.Update;
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                CheckAndDownloadUpdateCompletedEventArgs args;
                switch (update)
                {
                    case Silverlight.UpdateCheck.Available:
                        args = new CheckAndDownloadUpdateCompletedEventArgs(true, null);
                        break;
                    case Silverlight.UpdateCheck.Platform:
                        args = new CheckAndDownloadUpdateCompletedEventArgs(false, new PlatformNotSupportedException("This update needs a newer version of Silverlight."));
                        break;
                    case Silverlight.UpdateCheck.Security:
                        args = new CheckAndDownloadUpdateCompletedEventArgs(false, new SecurityException("The update asks for more trust."));
                        break;
                    default:
                        args = new CheckAndDownloadUpdateCompletedEventArgs(false, null);
                        break;
                }
                if (this.CheckAndDownloadUpdateCompleted != null)
                {
                    this.CheckAndDownloadUpdateCompleted(this, args);
                }
            });
        }

        internal void RaiseStartup()
        {
            if (this.Startup != null)
            {
                this.Startup(this, new StartupEventArgs());
            }
        }

        internal void RaiseExit()
        {
            if (this.Exit != null)
            {
                this.Exit(this, EventArgs.Empty);
            }
        }

        /// <summary>An exception escaped a handler; true when the application handled it.</summary>
        internal bool RaiseUnhandledException(Exception ex)
        {
            var args = new ApplicationUnhandledExceptionEventArgs(ex, false);
            if (this.UnhandledException != null)
            {
                this.UnhandledException(this, args);
            }
            return args.Handled;
        }
    }

    /// <summary>An out-of-browser window: shown while Visible; closing the main window ends the app.</summary>
    public class Window : DependencyObject
    {
        private readonly bool _isMain;
        private FrameworkElement _content;
        private Visibility _visibility;

        public Window() : this(false)
        {
        }

        internal Window(bool isMain)
        {
            _isMain = isMain;
            _visibility = isMain ? Visibility.Visible : Visibility.Collapsed;
        }

        public double Width { get; set; }
        public double Height { get; set; }
        public WindowState WindowState { get; set; }
        public WindowStyle WindowStyle { get; set; }

        internal bool IsMain
        {
            get { return _isMain; }
        }

        public FrameworkElement Content
        {
            get { return _content; }
            set
            {
                _content = value;
                if (_visibility == Visibility.Visible && value != null)
                {
                    value.RaiseLoaded();
                }
            }
        }

        public Visibility Visibility
        {
            get { return _visibility; }
            set
            {
                _visibility = value;
                if (value == Visibility.Visible)
                {
                    Silverlight.Host.ShowWindow(this);
                    if (_content != null)
                    {
                        _content.RaiseLoaded();
                    }
                }
                else
                {
                    Silverlight.Host.HideWindow(this);
                }
            }
        }

        public void DragMove()
        {
            // Nothing moves: the host is only told, where in Silverlight the window follows the
            // mouse.
            Silverlight.Host.Tell("window moved by the user: " + (_isMain ? "main window" : "window"));
        }

        public void Close()
        {
            if (_isMain)
            {
                Silverlight.Host.CloseApplication();
                return;
            }
            this.Visibility = Visibility.Collapsed;
        }
    }

    /// <summary>A toast shown for the given time, then closed.</summary>
    public class NotificationWindow : DependencyObject
    {
        public double Width { get; set; }
        public double Height { get; set; }
        public FrameworkElement Content { get; set; }

        public void Show(int durationInMilliseconds)
        {
            // Silverlight's Show throws for a duration over 30000 ms and when the application is
            // not running out of browser. This stub checks neither and shows the window wherever
            // it runs.
            Silverlight.Host.ShowWindow(this);
            if (this.Content != null)
            {
                this.Content.RaiseLoaded();
            }
            Silverlight.Host.Tell("notification: " + Silverlight.Host.TextOf(this.Content));
            var timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(durationInMilliseconds) };
            timer.Tick += (s, e) =>
            {
                timer.Stop();
                this.Close();
            };
            timer.Start();
        }

        public void Close()
        {
            Silverlight.Host.HideWindow(this);
        }
    }
}
