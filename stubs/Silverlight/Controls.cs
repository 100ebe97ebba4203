// Stand-in for the Silverlight runtime: the controls that the project's XAML and code use.
// No layout or drawing: each keeps its values and its place in the element tree.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Navigation;

namespace System.Windows.Controls
{
    public enum ScrollBarVisibility
    {
        Disabled,
        Auto,
        Hidden,
        Visible,
    }

    public class Control : FrameworkElement
    {
        /// <summary>
        /// Here IsEnabled is a plain value that defaults to true. In Silverlight a control inside a
        /// disabled parent is disabled too, which this stub does not do.
        /// </summary>
        public static readonly DependencyProperty IsEnabledProperty = DependencyProperty.Reg<Control, bool>("IsEnabled", true);

        public bool IsEnabled
        {
            get { return (bool)GetValue(IsEnabledProperty); }
            set { SetValue(IsEnabledProperty, value); }
        }

        protected virtual void OnMouseEnter(MouseEventArgs e)
        {
        }

        internal override void RaiseMouseEnter(MouseEventArgs e)
        {
            this.OnMouseEnter(e);
            base.RaiseMouseEnter(e);
        }
    }

    /// <summary>Shows its content: an element as its child, or data through ContentTemplate.</summary>
    [ContentProperty("Content")]
    public class ContentControl : Control
    {
        public static readonly DependencyProperty ContentProperty = DependencyProperty.Reg<ContentControl, object>("Content", null, (c, e) => c.UpdateChild());
        public static readonly DependencyProperty ContentTemplateProperty = DependencyProperty.Reg<ContentControl, DataTemplate>("ContentTemplate", null, (c, e) => c.UpdateChild());

        private FrameworkElement _child;

        public object Content
        {
            get { return GetValue(ContentProperty); }
            set { SetValue(ContentProperty, value); }
        }

        public DataTemplate ContentTemplate
        {
            get { return (DataTemplate)GetValue(ContentTemplateProperty); }
            set { SetValue(ContentTemplateProperty, value); }
        }

        internal FrameworkElement ContentChild
        {
            get { return _child; }
        }

        internal override IEnumerable<FrameworkElement> LogicalChildren
        {
            get { return _child == null ? Enumerable.Empty<FrameworkElement>() : new[] { _child }; }
        }

        private void UpdateChild()
        {
            var next = this.Content as FrameworkElement;
            // Content that is neither an element nor templated gets no child here, where
            // Silverlight shows its text through a default presenter.
            if (next == null && this.Content != null && this.ContentTemplate != null)
            {
                next = this.ContentTemplate.LoadContent() as FrameworkElement;
                if (next != null)
                {
                    next.DataContext = this.Content;
                }
            }
            if (next == _child)
            {
                return;
            }
            var old = _child;
            _child = next;
            this.RemoveLogicalChild(old);
            this.AddLogicalChild(next);
        }
    }

    [ContentProperty("Content")]
    public class UserControl : Control
    {
        public static readonly DependencyProperty ContentProperty = DependencyProperty.Reg<UserControl, UIElement>("Content", null, (c, e) =>
        {
            c.RemoveLogicalChild(e.OldValue as FrameworkElement);
            c.AddLogicalChild(e.NewValue as FrameworkElement);
        });

        public UIElement Content
        {
            get { return (UIElement)GetValue(ContentProperty); }
            set { SetValue(ContentProperty, value); }
        }

        internal override IEnumerable<FrameworkElement> LogicalChildren
        {
            get { return this.Content is FrameworkElement ? new[] { (FrameworkElement)this.Content } : Enumerable.Empty<FrameworkElement>(); }
        }
    }

    /// <summary>The children of a panel; adding or removing one joins or leaves the tree.</summary>
    public class UIElementCollection : Collection<UIElement>
    {
        private readonly FrameworkElement _owner;

        internal UIElementCollection(FrameworkElement owner)
        {
            _owner = owner;
        }

        protected override void InsertItem(int index, UIElement item)
        {
            // Silverlight throws when the element already has a parent; this stub adds it without
            // that check.
            base.InsertItem(index, item);
            _owner.AddLogicalChild(item as FrameworkElement);
        }

        protected override void RemoveItem(int index)
        {
            var item = this[index];
            base.RemoveItem(index);
            _owner.RemoveLogicalChild(item as FrameworkElement);
        }

        protected override void ClearItems()
        {
            var items = this.ToList();
            base.ClearItems();
            foreach (var item in items)
            {
                _owner.RemoveLogicalChild(item as FrameworkElement);
            }
        }

        protected override void SetItem(int index, UIElement item)
        {
            this.RemoveItem(index);
            this.InsertItem(index, item);
        }
    }

    [ContentProperty("Children")]
    public class Panel : FrameworkElement
    {
        public static readonly DependencyProperty BackgroundProperty = DependencyProperty.Reg<Panel, Brush>("Background");

        private readonly UIElementCollection _children;

        public Panel()
        {
            _children = new UIElementCollection(this);
        }

        public UIElementCollection Children
        {
            get { return _children; }
        }

        public Brush Background
        {
            get { return (Brush)GetValue(BackgroundProperty); }
            set { SetValue(BackgroundProperty, value); }
        }

        internal override IEnumerable<FrameworkElement> LogicalChildren
        {
            get { return _children.OfType<FrameworkElement>(); }
        }
    }

    public class StackPanel : Panel
    {
    }

    public class RowDefinition : DependencyObject
    {
        public RowDefinition()
        {
            this.Height = new GridLength(1, GridUnitType.Star);
            this.MaxHeight = double.PositiveInfinity;
        }

        public GridLength Height { get; set; }
        public double MaxHeight { get; set; }
    }

    public class ColumnDefinition : DependencyObject
    {
        public ColumnDefinition()
        {
            this.Width = new GridLength(1, GridUnitType.Star);
        }

        public GridLength Width { get; set; }
    }

    public class RowDefinitionCollection : Collection<RowDefinition>
    {
    }

    public class ColumnDefinitionCollection : Collection<ColumnDefinition>
    {
    }

    public class Grid : Panel
    {
        public static readonly DependencyProperty RowProperty = DependencyProperty.RegisterAttached("Row", typeof(int), typeof(Grid), null);
        public static readonly DependencyProperty ColumnProperty = DependencyProperty.RegisterAttached("Column", typeof(int), typeof(Grid), null);
        public static readonly DependencyProperty RowSpanProperty = DependencyProperty.RegisterAttached("RowSpan", typeof(int), typeof(Grid), new PropertyMetadata(1));

        private readonly RowDefinitionCollection _rowDefinitions = new RowDefinitionCollection();
        private readonly ColumnDefinitionCollection _columnDefinitions = new ColumnDefinitionCollection();

        public RowDefinitionCollection RowDefinitions
        {
            get { return _rowDefinitions; }
        }

        public ColumnDefinitionCollection ColumnDefinitions
        {
            get { return _columnDefinitions; }
        }

        public static void SetRow(FrameworkElement element, int value)
        {
            element.SetValue(RowProperty, value);
        }

        public static void SetColumn(FrameworkElement element, int value)
        {
            element.SetValue(ColumnProperty, value);
        }

        public static void SetRowSpan(FrameworkElement element, int value)
        {
            element.SetValue(RowSpanProperty, value);
        }
    }

    public class TextBlock : FrameworkElement
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Reg<TextBlock, string>("Text");
        public static readonly DependencyProperty ForegroundProperty = DependencyProperty.Reg<TextBlock, Brush>("Foreground");
        public static readonly DependencyProperty TextWrappingProperty = DependencyProperty.Reg<TextBlock, TextWrapping>("TextWrapping");

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public Brush Foreground
        {
            get { return (Brush)GetValue(ForegroundProperty); }
            set { SetValue(ForegroundProperty, value); }
        }

        public TextWrapping TextWrapping
        {
            get { return (TextWrapping)GetValue(TextWrappingProperty); }
            set { SetValue(TextWrappingProperty, value); }
        }
    }

    public class Image : FrameworkElement
    {
        public static readonly DependencyProperty SourceProperty = DependencyProperty.Reg<Image, ImageSource>("Source");

        public ImageSource Source
        {
            get { return (ImageSource)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }
    }

    public class ScrollViewer : ContentControl
    {
        public static readonly DependencyProperty HorizontalOffsetProperty = DependencyProperty.Reg<ScrollViewer, double>("HorizontalOffset");
        public static readonly DependencyProperty VerticalOffsetProperty = DependencyProperty.Reg<ScrollViewer, double>("VerticalOffset");

        public double HorizontalOffset
        {
            get { return (double)GetValue(HorizontalOffsetProperty); }
        }

        public double VerticalOffset
        {
            get { return (double)GetValue(VerticalOffsetProperty); }
        }

        public ScrollBarVisibility HorizontalScrollBarVisibility { get; set; }
        public ScrollBarVisibility VerticalScrollBarVisibility { get; set; }

        public void ScrollToTop()
        {
            SetValue(VerticalOffsetProperty, 0d);
        }

        public void ScrollToLeft()
        {
            SetValue(HorizontalOffsetProperty, 0d);
        }

        public void ScrollToHorizontalOffset(double offset)
        {
            // The offset is kept as given, where Silverlight clamps it to the range that the
            // content can scroll.
            SetValue(HorizontalOffsetProperty, offset);
        }
    }

    /// <summary>Keeps its source and a state; nothing is played.</summary>
    public class MediaElement : FrameworkElement
    {
        /// <summary>
        /// Setting Source gives Closed at once, and Play gives Playing at once. There are no
        /// Opening or Buffering states and no MediaOpened or CurrentStateChanged events as in
        /// Silverlight.
        /// </summary>
        public static readonly DependencyProperty SourceProperty = DependencyProperty.Reg<MediaElement, Uri>("Source", null, (m, e) => m.CurrentState = MediaElementState.Closed);

        public Uri Source
        {
            get { return (Uri)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        public MediaElementState CurrentState { get; private set; }

        public void Play()
        {
            if (this.Source != null)
            {
                this.CurrentState = MediaElementState.Playing;
            }
        }

        public void Stop()
        {
            this.CurrentState = MediaElementState.Stopped;
        }
    }

    /// <summary>Keeps the address it was sent to and reports it loaded; nothing is fetched.</summary>
    public class WebBrowser : FrameworkElement
    {
        public Uri Source { get; private set; }

        public event LoadCompletedEventHandler LoadCompleted;

        public void Navigate(Uri uri)
        {
            this.Source = uri;
            this.Dispatcher.BeginInvoke(() => this.RaiseLoadCompleted(uri));
        }

        /// <summary>The page itself went to another address (a link followed inside it).</summary>
        internal void PageNavigated(Uri uri)
        {
            this.Source = uri;
            this.RaiseLoadCompleted(uri);
        }

        private void RaiseLoadCompleted(Uri uri)
        {
            if (this.LoadCompleted != null)
            {
                this.LoadCompleted(this, new NavigationEventArgs(uri));
            }
        }
    }

    /// <summary>A dialog over the page: shown by Show, closed by setting DialogResult or by Close.</summary>
    public class ChildWindow : ContentControl
    {
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Reg<ChildWindow, object>("Title");

        private bool? _dialogResult;

        public object Title
        {
            get { return GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public bool? DialogResult
        {
            get { return _dialogResult; }
            set
            {
                _dialogResult = value;
                this.Close();
            }
        }

        public event EventHandler Closed;

        public void Show()
        {
            Silverlight.Host.ShowWindow(this);
            this.RaiseLoaded();
        }

        public void Close()
        {
            // No Closing event is raised first, so a handler cannot cancel the close as it can in
            // Silverlight.
            Silverlight.Host.HideWindow(this);
            this.RaiseUnloaded();
            if (this.Closed != null)
            {
                this.Closed(this, EventArgs.Empty);
            }
        }
    }
}
