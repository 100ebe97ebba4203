// Stand-in for the Silverlight runtime: the element tree, its tree events and names.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace System.Windows
{
    public abstract class UIElement : DependencyObject
    {
        public static readonly DependencyProperty VisibilityProperty = DependencyProperty.Reg<UIElement, Visibility>("Visibility");
        public static readonly DependencyProperty ProjectionProperty = DependencyProperty.Reg<UIElement, Projection>("Projection");

        public Visibility Visibility
        {
            get { return (Visibility)GetValue(VisibilityProperty); }
            set { SetValue(VisibilityProperty, value); }
        }

        public Projection Projection
        {
            get { return (Projection)GetValue(ProjectionProperty); }
            set { SetValue(ProjectionProperty, value); }
        }

        public event MouseEventHandler MouseEnter;
        public event MouseButtonEventHandler MouseLeftButtonDown;

        /// <summary>The host's user moved the pointer onto this element.</summary>
        internal virtual void RaiseMouseEnter(MouseEventArgs e)
        {
            if (this.MouseEnter != null)
            {
                this.MouseEnter(this, e);
            }
        }

        /// <summary>The host's user pressed the left button here; the event bubbles to the parents.</summary>
        internal void RaiseMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            // The event climbs the Parent chain that AddLogicalChild keeps, while Silverlight
            // routes it up the visual tree.
            for (var element = this; element != null && !e.Handled; element = (element as FrameworkElement) == null ? null : ((FrameworkElement)element).Parent)
            {
                if (element.MouseLeftButtonDown != null)
                {
                    element.MouseLeftButtonDown(element, e);
                }
            }
        }
    }

    public class FrameworkElement : UIElement
    {
        public static readonly DependencyProperty DataContextProperty = DependencyProperty.Reg<FrameworkElement, object>("DataContext");
        public static readonly DependencyProperty WidthProperty = DependencyProperty.Reg<FrameworkElement, double>("Width", double.NaN);
        public static readonly DependencyProperty HeightProperty = DependencyProperty.Reg<FrameworkElement, double>("Height", double.NaN);
        public static readonly DependencyProperty MinWidthProperty = DependencyProperty.Reg<FrameworkElement, double>("MinWidth", 0d);
        public static readonly DependencyProperty MaxWidthProperty = DependencyProperty.Reg<FrameworkElement, double>("MaxWidth", double.PositiveInfinity);
        public static readonly DependencyProperty MinHeightProperty = DependencyProperty.Reg<FrameworkElement, double>("MinHeight", 0d);
        public static readonly DependencyProperty MaxHeightProperty = DependencyProperty.Reg<FrameworkElement, double>("MaxHeight", double.PositiveInfinity);
        public static readonly DependencyProperty MarginProperty = DependencyProperty.Reg<FrameworkElement, Thickness>("Margin");
        public static readonly DependencyProperty HorizontalAlignmentProperty = DependencyProperty.Reg<FrameworkElement, HorizontalAlignment>("HorizontalAlignment", HorizontalAlignment.Stretch);
        public static readonly DependencyProperty VerticalAlignmentProperty = DependencyProperty.Reg<FrameworkElement, VerticalAlignment>("VerticalAlignment", VerticalAlignment.Stretch);
        public static readonly DependencyProperty CursorProperty = DependencyProperty.Reg<FrameworkElement, Cursor>("Cursor");

        static FrameworkElement()
        {
            DataContextProperty.Inherits = true;
        }

        private ResourceDictionary _resources;

        public FrameworkElement Parent { get; private set; }

        public string Name { get; set; }

        public object DataContext
        {
            get { return GetValue(DataContextProperty); }
            set { SetValue(DataContextProperty, value); }
        }

        public double Width
        {
            get { return (double)GetValue(WidthProperty); }
            set { SetValue(WidthProperty, value); }
        }

        public double Height
        {
            get { return (double)GetValue(HeightProperty); }
            set { SetValue(HeightProperty, value); }
        }

        public double MinWidth
        {
            get { return (double)GetValue(MinWidthProperty); }
            set { SetValue(MinWidthProperty, value); }
        }

        public double MaxWidth
        {
            get { return (double)GetValue(MaxWidthProperty); }
            set { SetValue(MaxWidthProperty, value); }
        }

        public double MinHeight
        {
            get { return (double)GetValue(MinHeightProperty); }
            set { SetValue(MinHeightProperty, value); }
        }

        public double MaxHeight
        {
            get { return (double)GetValue(MaxHeightProperty); }
            set { SetValue(MaxHeightProperty, value); }
        }

        public Thickness Margin
        {
            get { return (Thickness)GetValue(MarginProperty); }
            set { SetValue(MarginProperty, value); }
        }

        public HorizontalAlignment HorizontalAlignment
        {
            get { return (HorizontalAlignment)GetValue(HorizontalAlignmentProperty); }
            set { SetValue(HorizontalAlignmentProperty, value); }
        }

        public VerticalAlignment VerticalAlignment
        {
            get { return (VerticalAlignment)GetValue(VerticalAlignmentProperty); }
            set { SetValue(VerticalAlignmentProperty, value); }
        }

        public Cursor Cursor
        {
            get { return (Cursor)GetValue(CursorProperty); }
            set { SetValue(CursorProperty, value); }
        }

        public ResourceDictionary Resources
        {
            get
            {
                if (_resources == null)
                {
                    _resources = new ResourceDictionary();
                }
                return _resources;
            }
        }

        public event RoutedEventHandler Loaded;
        public event RoutedEventHandler Unloaded;
        public event SizeChangedEventHandler SizeChanged;

        /// <summary>The names of the XAML file whose root this element is.</summary>
        internal Dictionary<string, object> NameScope { get; set; }

        internal bool IsLoaded { get; private set; }

        /// <summary>The elements below this one in the tree.</summary>
        internal virtual IEnumerable<FrameworkElement> LogicalChildren
        {
            get { return Enumerable.Empty<FrameworkElement>(); }
        }

        public object FindName(string name)
        {
            for (var element = this; element != null; element = element.Parent)
            {
                if (element.NameScope != null)
                {
                    object found;
                    return element.NameScope.TryGetValue(name, out found) ? found : null;
                }
            }
            return null;
        }

        public BindingExpression SetBinding(DependencyProperty dp, Binding binding)
        {
            return this.SetBindingCore(dp, binding);
        }

        internal override object GetUnsetValue(DependencyProperty dp)
        {
            if (dp.Inherits && this.Parent != null)
            {
                return this.Parent.GetValue(dp);
            }
            return base.GetUnsetValue(dp);
        }

        internal override void OnValueChanged(DependencyProperty dp, object oldValue, object newValue)
        {
            base.OnValueChanged(dp, oldValue, newValue);
            if (dp == DataContextProperty)
            {
                this.RefreshBindings(DataContextProperty);
                foreach (var child in this.LogicalChildren.ToList())
                {
                    child.TreeChanged();
                }
            }
            else if ((dp == WidthProperty || dp == HeightProperty) && this.IsLoaded && this.SizeChanged != null)
            {
                this.SizeChanged(this, new SizeChangedEventArgs());
            }
        }

        /// <summary>The parent or an inherited value changed: every binding below reads its source again.</summary>
        internal void TreeChanged()
        {
            this.RefreshBindings();
            foreach (var child in this.LogicalChildren.ToList())
            {
                child.TreeChanged();
            }
        }

        internal void AddLogicalChild(FrameworkElement child)
        {
            if (child == null)
            {
                return;
            }
            child.Parent = this;
            child.TreeChanged();
            if (this.IsLoaded && this.LogicalChildren.Contains(child))
            {
                child.RaiseLoaded();
            }
        }

        internal void RemoveLogicalChild(FrameworkElement child)
        {
            if (child == null || child.Parent != this)
            {
                return;
            }
            if (child.IsLoaded)
            {
                child.RaiseUnloaded();
            }
            child.Parent = null;
            child.TreeChanged();
        }

        /// <summary>This element joined a shown tree: Loaded here, then below.</summary>
        internal void RaiseLoaded()
        {
            if (this.IsLoaded)
            {
                return;
            }
            this.IsLoaded = true;
            if (this.Loaded != null)
            {
                this.Loaded(this, new RoutedEventArgs());
            }
            foreach (var child in this.LogicalChildren.ToList())
            {
                child.RaiseLoaded();
            }
        }

        internal void RaiseUnloaded()
        {
            if (!this.IsLoaded)
            {
                return;
            }
            this.IsLoaded = false;
            foreach (var child in this.LogicalChildren.ToList())
            {
                child.RaiseUnloaded();
            }
            if (this.Unloaded != null)
            {
                this.Unloaded(this, new RoutedEventArgs());
            }
        }
    }
}
