// Stand-in for the Silverlight plug-in and the out-of-browser launcher: starts an Application, runs its
// dispatcher, prints its windows as text and plays the user's actions. The launcher and the tests share it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace Silverlight
{
    /// <summary>What the update check answers (--update none|available|platform|security).</summary>
    public enum UpdateCheck
    {
        None,
        Available,
        Platform,
        Security,
    }

    public class Host
    {
        private readonly List<object> _windows = new List<object>();
        private readonly List<string> _outside = new List<string>();
        private readonly HashSet<UIElement> _hovered = new HashSet<UIElement>();
        private Dispatcher _dispatcher;

        public Host(bool outOfBrowser, Uri source, UpdateCheck update)
        {
            this.OutOfBrowser = outOfBrowser;
            this.Source = source;
            this.Update = update;
        }

        public static Host Current { get; private set; }

        public bool OutOfBrowser { get; private set; }
        public Uri Source { get; private set; }
        public UpdateCheck Update { get; private set; }
        public Application Application { get; private set; }

        /// <summary>Set when the application ended: its main window closed, quit, or an unhandled exception.</summary>
        public bool Ended { get; private set; }

        /// <summary>The exception that no handler took, which stopped the application.</summary>
        public Exception Failure { get; private set; }

        /// <summary>What the application handed outside: links opened, message boxes, notifications, script.</summary>
        public IList<string> Outside
        {
            get { return _outside; }
        }

        /// <summary>Raised for each line handed outside, as it happens.</summary>
        public event Action<string> Told;

        /// <summary>Creates the application by its type name and raises Startup, as the plug-in does.</summary>
        public Application Start(Type applicationType)
        {
            Current = this;
            _dispatcher = new Dispatcher();
            Deployment.Current = new Deployment(_dispatcher);
            _dispatcher.Post(() =>
            {
                this.Application = (Application)Activator.CreateInstance(applicationType);
                this.Application.RaiseStartup();
            });
            this.Settle();
            return this.Application;
        }

        /// <summary>Runs the application until nothing is queued and no download is waiting.</summary>
        public void Settle(double maxSeconds = 15)
        {
            _dispatcher.Pump(DateTime.UtcNow.AddSeconds(maxSeconds), () => this.Ended || _dispatcher.IsIdle);
        }

        /// <summary>Lets the application run for that long, its timers ticking.</summary>
        public void Wait(double seconds)
        {
            _dispatcher.Pump(DateTime.UtcNow.AddSeconds(seconds), () => this.Ended);
        }

        /// <summary>Lets the application run until the condition holds; false if it did not in time.</summary>
        public bool WaitUntil(Func<bool> condition, double maxSeconds = 15)
        {
            _dispatcher.Pump(DateTime.UtcNow.AddSeconds(maxSeconds), () => this.Ended || condition());
            return condition();
        }

        /// <summary>Runs the code on the application's thread, as if a handler did, and settles.</summary>
        public void Run(Action action)
        {
            _dispatcher.Post(action);
            this.Settle();
        }

        internal static void Tell(string line)
        {
            var host = Current;
            if (host != null)
            {
                host._outside.Add(line);
                if (host.Told != null)
                {
                    host.Told(line);
                }
            }
        }

        internal static void Fail(Exception ex)
        {
            var host = Current;
            if (host != null)
            {
                host.Failure = ex;
                Tell("unhandled exception: " + ex);
                host.Stop();
            }
        }

        internal static void CloseApplication()
        {
            var host = Current;
            if (host != null && !host.Ended)
            {
                host.Application.RaiseExit();
                host.Stop();
            }
        }

        private void Stop()
        {
            this.Ended = true;
            _dispatcher.IsStopped = true;
        }

        internal static void ShowWindow(object window)
        {
            var host = Current;
            if (host != null && !host._windows.Contains(window))
            {
                host._windows.Add(window);
            }
        }

        internal static void HideWindow(object window)
        {
            if (Current != null)
            {
                Current._windows.Remove(window);
            }
        }

        #region The screen as text

        /// <summary>Each shown window with every visible element that has a name or shows something.</summary>
        public string Screen()
        {
            var lines = new List<string>();
            var main = this.Application == null ? null : this.Application.MainWindow;
            if (main != null)
            {
                lines.Add(string.Format(CultureInfo.InvariantCulture, "== main window {0}x{1} {2} ==", main.Width, main.Height, main.WindowState));
            }
            else
            {
                lines.Add("== page " + this.Source + " ==");
            }
            this.Render(this.Application == null ? null : this.Application.RootVisual as FrameworkElement, 1, lines);
            foreach (var window in _windows.ToList())
            {
                var other = window as Window;
                var child = window as ChildWindow;
                var notification = window as NotificationWindow;
                if (other != null && !other.IsMain)
                {
                    lines.Add(string.Format(CultureInfo.InvariantCulture, "== window {0}x{1} ==", other.Width, other.Height));
                    this.Render(other.Content, 1, lines);
                }
                else if (child != null)
                {
                    lines.Add("== dialog " + child.Title + " ==");
                    this.Render(child, 1, lines);
                }
                else if (notification != null)
                {
                    lines.Add("== notification ==");
                    this.Render(notification.Content, 1, lines);
                }
            }
            return string.Join(Environment.NewLine, lines);
        }

        private void Render(FrameworkElement element, int depth, List<string> lines)
        {
            // A hidden embedded browser still plays the page it holds, so it stays on the screen.
            if (!IsShown(element) && !(element is WebBrowser && element.Visibility == Visibility.Collapsed))
            {
                return;
            }
            bool goesDeeper;
            var line = Describe(element, out goesDeeper);
            if (line != null)
            {
                lines.Add(new string(' ', depth * 2) + line);
                depth++;
            }
            if (goesDeeper)
            {
                foreach (var child in element.LogicalChildren.ToList())
                {
                    this.Render(child, depth, lines);
                }
            }
        }

        private static bool IsShown(FrameworkElement element)
        {
            return element != null && element.Visibility != Visibility.Collapsed;
        }

        /// <summary>Turned edge-on by its projection, as the face of a flipped button is.</summary>
        private static bool IsTurnedAway(FrameworkElement element)
        {
            var projection = element.Projection as PlaneProjection;
            return projection != null && Math.Abs(projection.RotationY) % 180 == 90;
        }

        private static string Describe(FrameworkElement element, out bool goesDeeper)
        {
            goesDeeper = true;
            string text = null;
            var textBlock = element as TextBlock;
            var button = element as ButtonBase;
            var listBoxItem = element as ListBoxItem;
            var tabItem = element as TabItem;
            if (textBlock != null && !string.IsNullOrEmpty(textBlock.Text))
            {
                text = "\"" + textBlock.Text + "\"" + (textBlock.Foreground == null ? string.Empty : " fg " + textBlock.Foreground);
            }
            else if (button != null)
            {
                var toggle = button as ToggleButton;
                var link = button as HyperlinkButton;
                text = (toggle == null ? string.Empty : toggle.IsChecked == true ? "[x] " : "[ ] ")
                    + "\"" + TextOf(button) + "\""
                    + (link == null || link.NavigateUri == null ? string.Empty : " -> " + link.NavigateUri.OriginalString)
                    + (button.IsEnabled ? string.Empty : " (disabled)");
                goesDeeper = false;
            }
            else if (listBoxItem != null)
            {
                text = (listBoxItem.IsSelected ? "> " : "- ") + TextOf(listBoxItem);
                goesDeeper = false;
            }
            else if (tabItem != null)
            {
                text = (tabItem.IsSelected ? "> " : "- ") + "tab \"" + tabItem.Header + "\"";
            }
            else if (element is Image)
            {
                text = "image " + ((Image)element).Source;
            }
            else if (element is WebBrowser)
            {
                var source = ((WebBrowser)element).Source;
                text = "browser " + (source == null ? "(blank)" : source.OriginalString) + (element.Visibility == Visibility.Collapsed ? " (hidden)" : string.Empty);
            }
            else if (element is MediaElement)
            {
                var media = (MediaElement)element;
                text = "media " + (media.Source == null ? "(none)" : media.Source.OriginalString) + " " + media.CurrentState;
            }
            var background = element is Panel ? ((Panel)element).Background : null;
            if (background != null)
            {
                text = (text == null ? string.Empty : text + " ") + "bg " + background;
            }
            if (text == null && string.IsNullOrEmpty(element.Name))
            {
                return null;
            }
            return element.GetType().Name + (string.IsNullOrEmpty(element.Name) ? string.Empty : "#" + element.Name) + (text == null ? string.Empty : " " + text);
        }

        /// <summary>
        /// The texts that the element and the shown elements below it display, joined; a text on a face
        /// turned away by its projection is put in parentheses.
        /// </summary>
        internal static string TextOf(FrameworkElement element)
        {
            var texts = new List<string>();
            CollectText(element, texts, false);
            return string.Join(" | ", texts);
        }

        private static void CollectText(FrameworkElement element, List<string> texts, bool turnedAway)
        {
            if (!IsShown(element))
            {
                return;
            }
            turnedAway = turnedAway || IsTurnedAway(element);
            var textBlock = element as TextBlock;
            var content = element is ContentControl ? ((ContentControl)element).Content : null;
            string text = null;
            if (textBlock != null && !string.IsNullOrEmpty(textBlock.Text))
            {
                text = textBlock.Text;
            }
            else if (content != null && !(content is UIElement) && ((ContentControl)element).ContentTemplate == null)
            {
                text = content.ToString();
            }
            if (text != null)
            {
                texts.Add(turnedAway ? "(" + text + ")" : text);
            }
            foreach (var child in element.LogicalChildren.ToList())
            {
                CollectText(child, texts, turnedAway);
            }
        }

        #endregion

        #region The user's actions

        /// <summary>
        /// Plays one typed action: show, click, select, check, press, hover, drag, browse, wait, quit.
        /// Returns what the user is told (the screen for show, or why nothing was done).
        /// </summary>
        public string Do(string line)
        {
            var words = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                return string.Empty;
            }
            var argument = words.Length > 1 ? words[1].Trim() : string.Empty;
            switch (words[0])
            {
                case "show":
                    return this.Screen();
                case "wait":
                    double seconds;
                    if (!double.TryParse(argument, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
                    {
                        return "wait takes a number of seconds";
                    }
                    this.Wait(seconds);
                    return string.Empty;
                case "quit":
                    // Quit ends the run without raising the application's Exit event, unlike
                    // CloseApplication and unlike the Silverlight plug-in, which raises Exit when
                    // the application shuts down.
                    this.Stop();
                    return string.Empty;
                case "click":
                    var button = this.Find<ButtonBase>(argument);
                    if (button == null)
                    {
                        return "no button " + argument;
                    }
                    if (!button.IsEnabled)
                    {
                        return argument + " is disabled";
                    }
                    this.Run(button.PerformClick);
                    return string.Empty;
                case "check":
                    return this.Check(argument);
                case "select":
                    return this.Select(argument);
                case "press":
                    var pressed = this.Find<FrameworkElement>(argument);
                    if (pressed == null)
                    {
                        return "nothing named " + argument;
                    }
                    // Only MouseLeftButtonDown is raised, with default event arguments; the real
                    // plug-in follows a press with MouseLeftButtonUp when the button is released,
                    // and a handler waiting for that never gets it here.
                    this.Run(() => pressed.RaiseMouseLeftButtonDown(new MouseButtonEventArgs()));
                    return string.Empty;
                case "hover":
                    var hovered = this.Find<FrameworkElement>(argument);
                    if (hovered == null)
                    {
                        return "nothing named " + argument;
                    }
                    this.Run(() => this.Hover(hovered));
                    return string.Empty;
                case "drag":
                    return this.Drag(argument);
                case "browse":
                    var browser = this.Find<WebBrowser>(null);
                    Uri address;
                    if (browser == null || !Uri.TryCreate(argument, UriKind.Absolute, out address))
                    {
                        return browser == null ? "no embedded browser is shown" : "not an address: " + argument;
                    }
                    this.Run(() => browser.PageNavigated(address));
                    return string.Empty;
                default:
                    return "unknown action " + words[0] + " (show, click, select, check, press, hover, drag, browse, wait, quit)";
            }
        }

        private string Check(string argument)
        {
            var space = argument.LastIndexOf(' ');
            var state = space < 0 ? string.Empty : argument.Substring(space + 1);
            if (state != "on" && state != "off")
            {
                return "check takes a name and on or off";
            }
            var box = this.Find<ToggleButton>(argument.Substring(0, space));
            if (box == null || !box.IsEnabled)
            {
                return box == null ? "no check box " + argument.Substring(0, space) : argument.Substring(0, space) + " is disabled";
            }
            if ((box.IsChecked == true) != (state == "on"))
            {
                this.Run(box.PerformClick);
            }
            return string.Empty;
        }

        private string Select(string argument)
        {
            var words = argument.Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
            var list = words.Length == 2 ? this.Find<Selector>(words[0]) : null;
            if (list == null)
            {
                return words.Length == 2 ? "no list " + words[0] : "select takes a list name and an index or text";
            }
            int index;
            if (!int.TryParse(words[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out index))
            {
                index = list.Containers.FindIndex(c => Matches(c, words[1]));
                if (index < 0)
                {
                    index = list.Containers.FindIndex(c => TextOf(c).Contains(words[1]));
                }
            }
            if (index < 0 || index >= list.Containers.Count)
            {
                return "no item " + words[1] + " in " + words[0];
            }
            this.Run(() => list.SelectedIndex = index);
            return string.Empty;
        }

        private string Drag(string argument)
        {
            var words = argument.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            double dx, dy;
            if (words.Length != 3 || !double.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out dx)
                || !double.TryParse(words[2], NumberStyles.Float, CultureInfo.InvariantCulture, out dy))
            {
                return "drag takes a name and two distances";
            }
            var thumb = this.Find<Thumb>(words[0]);
            if (thumb == null)
            {
                return "no thumb " + words[0];
            }
            // Only DragDelta is raised, and only once; a Silverlight Thumb raises DragStarted
            // before the deltas and DragCompleted after them, so handlers of those two events
            // never run here.
            this.Run(() => thumb.RaiseDragDelta(dx, dy));
            return string.Empty;
        }

        /// <summary>The pointer enters the element, and so each parent it was not over yet, outermost first.</summary>
        private void Hover(FrameworkElement element)
        {
            var chain = new List<FrameworkElement>();
            for (var e = element; e != null; e = e.Parent)
            {
                chain.Insert(0, e);
            }
            var entered = chain.Where(e => !_hovered.Contains(e)).ToList();
            // Elements the pointer has left are dropped from the set without any event, whereas
            // the Silverlight plug-in raises MouseLeave on them, so a handler that undoes a hover
            // effect on MouseLeave never runs here.
            _hovered.Clear();
            foreach (var e in chain)
            {
                _hovered.Add(e);
            }
            foreach (var e in entered)
            {
                e.RaiseMouseEnter(new MouseEventArgs());
            }
        }

        private static bool Matches(FrameworkElement element, string nameOrText)
        {
            if (element.Name == nameOrText)
            {
                return true;
            }
            var textBlock = element as TextBlock;
            var text = textBlock != null ? textBlock.Text : element is ContentControl ? TextOf(element) : null;
            return text == nameOrText;
        }

        /// <summary>The first shown element of that type with that name or text, topmost window first.</summary>
        public T Find<T>(string nameOrText) where T : FrameworkElement
        {
            var roots = new List<FrameworkElement>();
            foreach (var window in Enumerable.Reverse(_windows))
            {
                roots.Add(window is Window ? ((Window)window).Content : window is NotificationWindow ? ((NotificationWindow)window).Content : window as FrameworkElement);
            }
            roots.Add(this.Application == null ? null : this.Application.RootVisual as FrameworkElement);
            foreach (var root in roots)
            {
                var found = FindIn<T>(root, nameOrText);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        private static T FindIn<T>(FrameworkElement element, string nameOrText) where T : FrameworkElement
        {
            if (!IsShown(element))
            {
                return null;
            }
            if (element is T && (nameOrText == null || Matches(element, nameOrText)))
            {
                return (T)element;
            }
            foreach (var child in element.LogicalChildren.ToList())
            {
                var found = FindIn<T>(child, nameOrText);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        #endregion
    }
}
