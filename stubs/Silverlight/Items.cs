// Stand-in for the Silverlight runtime: lists, selection and tabs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Controls.Primitives;

namespace System.Windows.Controls
{
    /// <summary>Makes one container per item of ItemsSource, from ItemTemplate, with the item as its DataContext.</summary>
    public class ItemsControl : Control
    {
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Reg<ItemsControl, IEnumerable>("ItemsSource", null, (c, e) => c.OnItemsSourceChanged((IEnumerable)e.OldValue, (IEnumerable)e.NewValue));
        public static readonly DependencyProperty ItemTemplateProperty = DependencyProperty.Reg<ItemsControl, DataTemplate>("ItemTemplate", null, (c, e) => c.Regenerate());

        private readonly List<FrameworkElement> _containers = new List<FrameworkElement>();

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public DataTemplate ItemTemplate
        {
            get { return (DataTemplate)GetValue(ItemTemplateProperty); }
            set { SetValue(ItemTemplateProperty, value); }
        }

        internal List<object> ItemList
        {
            get { return this.ItemsSource != null ? this.ItemsSource.Cast<object>().ToList() : new List<object>(); }
        }

        internal List<FrameworkElement> Containers
        {
            get { return _containers; }
        }

        internal override IEnumerable<FrameworkElement> LogicalChildren
        {
            get { return _containers; }
        }

        internal virtual ContentControl CreateContainer()
        {
            return new ContentControl();
        }

        private void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
        {
            var oldNotifier = oldValue as INotifyCollectionChanged;
            if (oldNotifier != null)
            {
                oldNotifier.CollectionChanged -= this.SourceCollectionChanged;
            }
            var newNotifier = newValue as INotifyCollectionChanged;
            if (newNotifier != null)
            {
                newNotifier.CollectionChanged += this.SourceCollectionChanged;
            }
            this.Regenerate();
        }

        private void SourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            this.Regenerate();
        }

        private void Regenerate()
        {
            // Any change to the source drops every container and makes new ones, so a container
            // taken before an item is added or removed is out of the tree afterwards; Silverlight
            // keeps the containers of items that stay.
            foreach (var container in _containers.ToList())
            {
                _containers.Remove(container);
                this.RemoveLogicalChild(container);
            }
            foreach (var item in this.ItemList)
            {
                var container = item as FrameworkElement;
                if (container == null)
                {
                    var contentContainer = this.CreateContainer();
                    contentContainer.DataContext = item;
                    contentContainer.ContentTemplate = this.ItemTemplate;
                    contentContainer.Content = item;
                    container = contentContainer;
                }
                _containers.Add(container);
                this.AddLogicalChild(container);
            }
            this.OnItemsChanged();
        }

        internal virtual void OnItemsChanged()
        {
        }
    }

    public class SelectionChangedEventArgs : RoutedEventArgs
    {
        public SelectionChangedEventArgs(IList removedItems, IList addedItems)
        {
            this.RemovedItems = removedItems;
            this.AddedItems = addedItems;
        }

        public IList AddedItems { get; private set; }
        public IList RemovedItems { get; private set; }
    }

    public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);

    public class ListBox : Selector
    {
        /// <summary>
        /// The empty body does nothing, unlike Silverlight, which scrolls the list so that the
        /// item's container comes into view.
        /// </summary>
        public void ScrollIntoView(object item)
        {
        }

        internal override ContentControl CreateContainer()
        {
            return new ListBoxItem();
        }
    }

    public class ListBoxItem : ContentControl
    {
        /// <summary>
        /// No change callback is registered, so setting IsSelected on an item does not select it in
        /// its ListBox; in Silverlight that selects the item in its parent list.
        /// </summary>
        public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Reg<ListBoxItem, bool>("IsSelected");

        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }
    }

    /// <summary>Tabs: the first is selected, and only the selected tab's content is in the tree.</summary>
    public class TabControl : Selector
    {
        internal override void OnItemsChanged()
        {
            base.OnItemsChanged();
            if (this.SelectedItem == null && this.Containers.Count > 0)
            {
                this.SelectedIndex = 0;
            }
        }
    }

    public class TabItem : ContentControl
    {
        public static readonly DependencyProperty HeaderProperty = DependencyProperty.Reg<TabItem, object>("Header");
        public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Reg<TabItem, bool>("IsSelected", false, (t, e) =>
        {
            if (t.IsLoaded && t.ContentChild != null)
            {
                if ((bool)e.NewValue)
                {
                    t.ContentChild.RaiseLoaded();
                }
                else
                {
                    t.ContentChild.RaiseUnloaded();
                }
            }
        });

        public object Header
        {
            get { return GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }

        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        internal override IEnumerable<FrameworkElement> LogicalChildren
        {
            get { return this.IsSelected ? base.LogicalChildren : Enumerable.Empty<FrameworkElement>(); }
        }
    }
}

namespace System.Windows.Controls.Primitives
{
    public abstract class Selector : ItemsControl
    {
        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Reg<Selector, object>("SelectedItem", null, (s, e) => s.OnSelectedItemChanged(e.OldValue, e.NewValue));
        public static readonly DependencyProperty SelectedIndexProperty = DependencyProperty.Reg<Selector, int>("SelectedIndex", -1, (s, e) => s.OnSelectedIndexChanged((int)e.NewValue));

        private bool _syncing;

        public object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        public int SelectedIndex
        {
            get { return (int)GetValue(SelectedIndexProperty); }
            set { SetValue(SelectedIndexProperty, value); }
        }

        public event SelectionChangedEventHandler SelectionChanged;

        private void OnSelectedItemChanged(object oldValue, object newValue)
        {
            if (_syncing)
            {
                return;
            }
            this.Synchronize();
            if (this.SelectionChanged != null)
            {
                this.SelectionChanged(this, new SelectionChangedEventArgs(
                    oldValue == null ? new object[0] : new[] { oldValue },
                    newValue == null ? new object[0] : new[] { newValue }));
            }
        }

        private void OnSelectedIndexChanged(int index)
        {
            if (_syncing)
            {
                return;
            }
            var items = this.ItemList;
            this.SelectedItem = index >= 0 && index < items.Count ? items[index] : null;
        }

        /// <summary>A selected item that left the list is unselected; one that stayed keeps its selection.</summary>
        internal override void OnItemsChanged()
        {
            if (this.SelectedItem != null && !this.ItemList.Contains(this.SelectedItem))
            {
                this.SelectedItem = null;
            }
            else
            {
                this.Synchronize();
            }
        }

        private void Synchronize()
        {
            var items = this.ItemList;
            _syncing = true;
            try
            {
                this.SelectedIndex = items.IndexOf(this.SelectedItem);
                for (int i = 0; i < this.Containers.Count && i < items.Count; i++)
                {
                    var selected = this.SelectedItem != null && object.Equals(items[i], this.SelectedItem);
                    var listBoxItem = this.Containers[i] as ListBoxItem;
                    if (listBoxItem != null)
                    {
                        listBoxItem.IsSelected = selected;
                    }
                    var tabItem = this.Containers[i] as TabItem;
                    if (tabItem != null)
                    {
                        tabItem.IsSelected = selected;
                    }
                }
            }
            finally
            {
                _syncing = false;
            }
        }
    }
}
