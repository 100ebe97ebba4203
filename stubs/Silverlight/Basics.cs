// Stand-in for the Silverlight runtime: value types, event arguments and small services.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Threading;

namespace System.Windows
{
    public enum Visibility
    {
        Visible,
        Collapsed,
    }

    public enum HorizontalAlignment
    {
        Left,
        Center,
        Right,
        Stretch,
    }

    public enum VerticalAlignment
    {
        Top,
        Center,
        Bottom,
        Stretch,
    }

    public enum TextWrapping
    {
        NoWrap,
        Wrap,
    }

    public enum GridUnitType
    {
        Auto,
        Pixel,
        Star,
    }

    /// <summary>
    /// Silverlight's MessageBoxButton also has OKCancel, and its MessageBoxResult also has Cancel,
    /// Yes and No. This stub offers only the OK case.
    /// </summary>
    public enum MessageBoxButton
    {
        OK,
    }

    public enum MessageBoxResult
    {
        None,
        OK,
    }

    public struct Thickness
    {
        public Thickness(double uniformLength) : this(uniformLength, uniformLength, uniformLength, uniformLength) { }

        public Thickness(double left, double top, double right, double bottom) : this()
        {
            this.Left = left;
            this.Top = top;
            this.Right = right;
            this.Bottom = bottom;
        }

        public double Left { get; set; }
        public double Top { get; set; }
        public double Right { get; set; }
        public double Bottom { get; set; }
    }

    public struct GridLength
    {
        public GridLength(double pixels) : this(pixels, GridUnitType.Pixel) { }

        public GridLength(double value, GridUnitType type) : this()
        {
            this.Value = value;
            this.GridUnitType = type;
        }

        public double Value { get; private set; }
        public GridUnitType GridUnitType { get; private set; }

        public static GridLength Auto
        {
            get { return new GridLength(1, GridUnitType.Auto); }
        }
    }

    public struct Duration
    {
        public Duration(TimeSpan timeSpan) : this()
        {
            this.TimeSpan = timeSpan;
        }

        public TimeSpan TimeSpan { get; private set; }
    }

    public class PropertyPath
    {
        public PropertyPath(string path)
        {
            this.Path = path;
        }

        public string Path { get; private set; }
    }

    public class RoutedEventArgs : EventArgs
    {
    }

    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

    public class SizeChangedEventArgs : RoutedEventArgs
    {
    }

    public delegate void SizeChangedEventHandler(object sender, SizeChangedEventArgs e);

    public class ResourceDictionary : Dictionary<object, object>
    {
    }

    /// <summary>Keeps the XAML of a template and builds a new tree from it for each use.</summary>
    public class DataTemplate
    {
        internal Func<DependencyObject> Factory { get; set; }

        public DependencyObject LoadContent()
        {
            return this.Factory == null ? null : this.Factory();
        }
    }

    public static class MessageBox
    {
        /// <summary>Printed by the host; the user answers OK.</summary>
        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button)
        {
            // No dialog is shown and nothing blocks: the host prints the text and OK comes back at
            // once, where Silverlight waits for the user to answer.
            Silverlight.Host.Tell("message box [" + caption + "]: " + messageBoxText);
            return MessageBoxResult.OK;
        }
    }

    public class Deployment
    {
        private static Deployment _current;

        internal Deployment(Dispatcher dispatcher)
        {
            this.Dispatcher = dispatcher;
        }

        public static Deployment Current
        {
            get
            {
                if (_current == null)
                {
                    _current = new Deployment(new Dispatcher());
                }
                return _current;
            }
            internal set { _current = value; }
        }

        public Dispatcher Dispatcher { get; private set; }
    }
}

namespace System.Windows.Markup
{
    /// <summary>Names the property that a XAML element's child elements go to.</summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public sealed class ContentPropertyAttribute : Attribute
    {
        public ContentPropertyAttribute(string name)
        {
            this.Name = name;
        }

        public string Name { get; private set; }
    }
}

namespace System.Windows.Input
{
    public class MouseEventArgs : RoutedEventArgs
    {
    }

    public class MouseButtonEventArgs : MouseEventArgs
    {
        public bool Handled { get; set; }
    }

    public delegate void MouseEventHandler(object sender, MouseEventArgs e);

    public delegate void MouseButtonEventHandler(object sender, MouseButtonEventArgs e);

    public sealed class Cursor
    {
        internal Cursor(string name)
        {
            this.Name = name;
        }

        internal string Name { get; private set; }
    }

    public static class Cursors
    {
        public static readonly Cursor SizeNS = new Cursor("SizeNS");
        public static readonly Cursor SizeWE = new Cursor("SizeWE");
    }
}

namespace System.Windows.Navigation
{
    public class NavigationEventArgs : EventArgs
    {
        internal NavigationEventArgs(Uri uri)
        {
            this.Uri = uri;
        }

        public Uri Uri { get; private set; }
    }

    public delegate void LoadCompletedEventHandler(object sender, NavigationEventArgs e);
}

namespace System.Windows.Browser
{
    public static class HtmlPage
    {
        private static readonly HtmlWindow _window = new HtmlWindow();

        public static HtmlWindow Window
        {
            get { return _window; }
        }
    }

    public class HtmlWindow
    {
        internal HtmlWindow() { }

        /// <summary>Printed by the host in the browser; out of browser there is no HTML bridge.</summary>
        public object Eval(string code)
        {
            if (Application.Current != null && Application.Current.IsRunningOutOfBrowser)
            {
                throw new InvalidOperationException("The DOM/scripting bridge is disabled.");
            }
            // No script runs and the result is always null, where Silverlight evaluates the code
            // in the page and returns its value.
            Silverlight.Host.Tell("script: " + code);
            return null;
        }
    }
}

namespace System.Windows.Interop
{
    public class SilverlightHost
    {
        internal SilverlightHost(Uri source)
        {
            this.Source = source;
            this.Settings = new Settings();
        }

        public Uri Source { get; private set; }

        public Settings Settings { get; private set; }
    }

    public class Settings
    {
        internal Settings()
        {
            this.EnableAutoZoom = true;
        }

        public bool EnableAutoZoom { get; set; }
    }
}

namespace System.Windows.Ink
{
    /// <summary>Placeholder so that the project's using directive compiles; nothing uses ink.</summary>
    internal class InkPlaceholder
    {
    }
}

namespace System.Windows.Documents
{
    /// <summary>Placeholder so that the project's using directive compiles; nothing uses documents.</summary>
    internal class DocumentsPlaceholder
    {
    }
}
