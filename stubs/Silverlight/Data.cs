// Stand-in for the Silverlight runtime: data binding, converters and the sorted collection view.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace System.Windows.Data
{
    public enum BindingMode
    {
        OneWay,
        TwoWay,
    }

    public enum RelativeSourceMode
    {
        Self,
        FindAncestor,
    }

    public interface IValueConverter
    {
        object Convert(object value, Type targetType, object parameter, CultureInfo culture);
        object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }

    public class RelativeSource
    {
        public RelativeSourceMode Mode { get; set; }
        public Type AncestorType { get; set; }
    }

    public class Binding
    {
        public Binding()
        {
            this.Mode = BindingMode.OneWay;
        }

        public Binding(string path) : this()
        {
            this.Path = new PropertyPath(path);
        }

        public PropertyPath Path { get; set; }
        public BindingMode Mode { get; set; }
        public object Source { get; set; }
        public RelativeSource RelativeSource { get; set; }
        public IValueConverter Converter { get; set; }
        public object ConverterParameter { get; set; }
        public string StringFormat { get; set; }
    }

    /// <summary>
    /// One binding at work: reads the path from its source into the target property, again on every
    /// change it hears, and writes the target back to the source when the mode is TwoWay.
    /// </summary>
    public class BindingExpression
    {
        private readonly DependencyObject _target;
        private readonly DependencyProperty _property;
        private readonly Binding _binding;
        private readonly List<Action> _unsubscribe = new List<Action>();
        private object _leafOwner;
        private string _leafName;
        private bool _updatingTarget;

        internal BindingExpression(DependencyObject target, DependencyProperty property, Binding binding)
        {
            _target = target;
            _property = property;
            _binding = binding;
        }

        internal void Detach()
        {
            foreach (var action in _unsubscribe)
            {
                action();
            }
            _unsubscribe.Clear();
        }

        private object ResolveSource(out bool found)
        {
            found = true;
            if (_binding.Source != null)
            {
                return _binding.Source;
            }
            var element = _target as FrameworkElement;
            if (_binding.RelativeSource != null)
            {
                if (_binding.RelativeSource.Mode == RelativeSourceMode.Self || _binding.RelativeSource.AncestorType == null)
                {
                    return _target;
                }
                for (var parent = element == null ? null : element.Parent; parent != null; parent = parent.Parent)
                {
                    if (_binding.RelativeSource.AncestorType.IsInstanceOfType(parent))
                    {
                        return parent;
                    }
                }
                found = false;
                return null;
            }
            if (element == null)
            {
                found = false;
                return null;
            }
            if (_property == FrameworkElement.DataContextProperty)
            {
                if (element.Parent == null)
                {
                    found = false;
                    return null;
                }
                return element.Parent.DataContext;
            }
            return element.DataContext;
        }

        /// <summary>Reads the source again and sets the target.</summary>
        internal void Refresh()
        {
            this.Detach();
            _leafOwner = null;
            _leafName = null;
            bool found;
            var value = this.ResolveSource(out found);
            var path = _binding.Path == null ? string.Empty : _binding.Path.Path;
            if (found && path.Length > 0 && path != ".")
            {
                var names = path.Split('.');
                for (int i = 0; i < names.Length && found; i++)
                {
                    if (value == null)
                    {
                        found = false;
                        break;
                    }
                    this.Listen(value, names[i]);
                    if (i == names.Length - 1)
                    {
                        _leafOwner = value;
                        _leafName = names[i];
                    }
                    value = ReadMember(value, names[i], out found);
                }
            }
            object targetValue = _property.DefaultValue;
            if (found)
            {
                if (_binding.Converter != null)
                {
                    value = _binding.Converter.Convert(value, _property.PropertyType, _binding.ConverterParameter, CultureInfo.CurrentCulture);
                }
                if (!string.IsNullOrEmpty(_binding.StringFormat) && value != null)
                {
                    var format = _binding.StringFormat.Contains("{") ? _binding.StringFormat : "{0:" + _binding.StringFormat + "}";
                    value = string.Format(CultureInfo.CurrentCulture, format, value);
                }
                targetValue = XamlLoader.ConvertValue(value, _property.PropertyType);
            }
            _updatingTarget = true;
            try
            {
                _target.SetValue(_property, targetValue);
            }
            finally
            {
                _updatingTarget = false;
            }
        }

        private static object ReadMember(object owner, string name, out bool found)
        {
            var dependencyObject = owner as DependencyObject;
            if (dependencyObject != null)
            {
                var dp = DependencyProperty.Find(owner.GetType(), name);
                if (dp != null)
                {
                    found = true;
                    return dependencyObject.GetValue(dp);
                }
            }
            var property = owner.GetType().GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static | BindingFlags.FlattenHierarchy);
            found = property != null;
            return property == null ? null : property.GetValue(property.GetGetMethod().IsStatic ? null : owner, null);
        }

        private void Listen(object owner, string name)
        {
            var notifier = owner as INotifyPropertyChanged;
            if (notifier != null)
            {
                PropertyChangedEventHandler handler = (s, e) =>
                {
                    if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == name)
                    {
                        this.Refresh();
                    }
                };
                notifier.PropertyChanged += handler;
                _unsubscribe.Add(() => notifier.PropertyChanged -= handler);
            }
            var dependencyObject = owner as DependencyObject;
            if (dependencyObject != null)
            {
                Action<DependencyObject, DependencyProperty> handler = (d, dp) =>
                {
                    if (dp.Name == name)
                    {
                        this.Refresh();
                    }
                };
                dependencyObject.ValueChanged += handler;
                _unsubscribe.Add(() => dependencyObject.ValueChanged -= handler);
            }
        }

        /// <summary>The target property changed: a TwoWay binding writes the value back.</summary>
        internal void TargetChanged(object value)
        {
            if (_updatingTarget || _binding.Mode != BindingMode.TwoWay || _leafOwner == null)
            {
                return;
            }
            if (_binding.Converter != null)
            {
                // ConvertBack is always given typeof(object) as the target type in this stub,
                // whereas Silverlight passes the type of the source property.
                value = _binding.Converter.ConvertBack(value, typeof(object), _binding.ConverterParameter, CultureInfo.CurrentCulture);
            }
            var dependencyObject = _leafOwner as DependencyObject;
            var dp = dependencyObject == null ? null : DependencyProperty.Find(_leafOwner.GetType(), _leafName);
            if (dp != null)
            {
                dependencyObject.SetValue(dp, XamlLoader.ConvertValue(value, dp.PropertyType));
                return;
            }
            var property = _leafOwner.GetType().GetProperty(_leafName);
            if (property != null && property.CanWrite)
            {
                property.SetValue(_leafOwner, XamlLoader.ConvertValue(value, property.PropertyType), null);
            }
        }
    }

    /// <summary>Holds a source list and hands out a view of it sorted by its sort descriptions.</summary>
    public class CollectionViewSource : DependencyObject
    {
        /// <summary>
        /// Changing SortDescriptions after Source is set does not re-sort anything in this stub
        /// until the view's Refresh runs or Source is set again, unlike Silverlight, where a change
        /// to the sort descriptions refreshes the view.
        /// </summary>
        private readonly SortDescriptionCollection _sortDescriptions = new SortDescriptionCollection();
        private SortedCollectionView _view;
        private object _source;

        /// <summary>
        /// Source is a plain property in this stub, unlike Silverlight, where it is backed by a
        /// dependency property and so can be the target of a binding.
        /// </summary>
        public object Source
        {
            get { return _source; }
            set
            {
                _source = value;
                _view = new SortedCollectionView((IEnumerable)value, _sortDescriptions);
            }
        }

        public SortDescriptionCollection SortDescriptions
        {
            get { return _sortDescriptions; }
        }

        public ICollectionView View
        {
            get { return _view; }
        }

        private class SortedCollectionView : ICollectionView
        {
            private readonly IEnumerable _source;
            private readonly SortDescriptionCollection _sortDescriptions;
            private List<object> _items = new List<object>();

            public SortedCollectionView(IEnumerable source, SortDescriptionCollection sortDescriptions)
            {
                _source = source;
                _sortDescriptions = sortDescriptions;
                var notifier = source as INotifyCollectionChanged;
                if (notifier != null)
                {
                    notifier.CollectionChanged += (s, e) => this.Refresh();
                }
                this.Sort();
            }

            public event NotifyCollectionChangedEventHandler CollectionChanged;

            private void Sort()
            {
                IEnumerable<object> items = _source == null ? new object[0] : _source.Cast<object>();
                IOrderedEnumerable<object> ordered = null;
                foreach (var sort in _sortDescriptions)
                {
                    var name = sort.PropertyName;
                    Func<object, object> key = o => o.GetType().GetProperty(name).GetValue(o, null);
                    if (ordered == null)
                    {
                        ordered = sort.Direction == ListSortDirection.Ascending ? items.OrderBy(key) : items.OrderByDescending(key);
                    }
                    else
                    {
                        ordered = sort.Direction == ListSortDirection.Ascending ? ordered.ThenBy(key) : ordered.ThenByDescending(key);
                    }
                }
                _items = (ordered ?? items).ToList();
            }

            public void Refresh()
            {
                this.Sort();
                var handler = this.CollectionChanged;
                if (handler != null)
                {
                    handler(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
                }
            }

            public IEnumerator GetEnumerator()
            {
                return _items.GetEnumerator();
            }
        }
    }
}

namespace System.ComponentModel
{
    /// <summary>
    /// This interface declares only Refresh besides enumeration and change notice, unlike
    /// Silverlight's ICollectionView, which also has members for the current item, filtering,
    /// sorting and grouping.
    /// </summary>
    public interface ICollectionView : IEnumerable, INotifyCollectionChanged
    {
        void Refresh();
    }

    public struct SortDescription
    {
        public SortDescription(string propertyName, ListSortDirection direction) : this()
        {
            this.PropertyName = propertyName;
            this.Direction = direction;
        }

        public string PropertyName { get; set; }
        public ListSortDirection Direction { get; set; }
    }

    public class SortDescriptionCollection : Collection<SortDescription>
    {
    }
}
