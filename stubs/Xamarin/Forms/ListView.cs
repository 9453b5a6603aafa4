// Stands in for the Xamarin.Forms ListView, its cells and data templates (one realised cell per item).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

namespace Xamarin.Forms
{
    /// <summary>
    /// Imitates the Xamarin.Forms ListView with one eagerly created cell per item. Any change of
    /// ItemsSource, ItemTemplate or the observed collection rebuilds every cell, unlike
    /// Xamarin.Forms, which virtualises rows and updates them change by change. Grouping is not
    /// offered, so ItemTappedEventArgs always carries a null group.
    /// </summary>
    public enum ScrollToPosition
    {
        MakeVisible,
        Start,
        Center,
        End
    }

    public class DataTemplate
    {
        private readonly Func<object> factory;

        public DataTemplate()
        {
        }

        public DataTemplate(Type type) : this(() => Activator.CreateInstance(type))
        {
        }

        public DataTemplate(Func<object> loadTemplate)
        {
            factory = loadTemplate;
        }

        public object CreateContent()
        {
            return factory?.Invoke();
        }
    }

    public abstract class DataTemplateSelector : DataTemplate
    {
        public DataTemplate SelectTemplate(object item, BindableObject container)
        {
            return OnSelectTemplate(item, container);
        }

        protected abstract DataTemplate OnSelectTemplate(object item, BindableObject container);
    }

    public class Cell : Element
    {
        public event EventHandler Tapped;

        internal void SendTapped()
        {
            Tapped?.Invoke(this, EventArgs.Empty);
        }
    }

    [ContentProperty("View")]
    public class ViewCell : Cell
    {
        private View view;

        public View View
        {
            get { return view; }
            set
            {
                view = value;
                if (value != null)
                {
                    value.Parent = this;
                }
            }
        }

        public override IReadOnlyList<Element> LogicalChildren
        {
            get { return Of(view); }
        }
    }

    public class TextCell : Cell
    {
        public string Text { get; set; }

        public string Detail { get; set; }
    }

    public class ListView : View
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(ListView), null, BindingMode.OneWay, null,
            (b, o, n) => ((ListView)b).OnItemsSourceChanged(o as INotifyCollectionChanged, n as INotifyCollectionChanged));
        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(ListView), null, BindingMode.TwoWay, null,
            (b, o, n) => ((ListView)b).ItemSelected?.Invoke(b, new SelectedItemChangedEventArgs(n, ((ListView)b).Items.IndexOf(n))));

        private List<Cell> cells = new List<Cell>();
        private DataTemplate itemTemplate;
        private object header;
        private object footer;

        public event EventHandler<ItemTappedEventArgs> ItemTapped;

        public event EventHandler<SelectedItemChangedEventArgs> ItemSelected;

        public event EventHandler Refreshing;

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public DataTemplate ItemTemplate
        {
            get { return itemTemplate; }
            set
            {
                itemTemplate = value;
                Realise();
            }
        }

        public object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        public object Header
        {
            get { return header; }
            set { header = Adopt(value); }
        }

        public object Footer
        {
            get { return footer; }
            set { footer = Adopt(value); }
        }

        public bool IsPullToRefreshEnabled { get; set; }

        /// <summary>
        /// IsRefreshing is a plain property here rather than a bindable one, and there is no
        /// EndRefresh to reset it as Xamarin.Forms has.
        /// </summary>
        public bool IsRefreshing { get; set; }

        public IReadOnlyList<Cell> TemplatedItems
        {
            get { return cells; }
        }

        public override IReadOnlyList<Element> LogicalChildren
        {
            get { return Of(header, footer).Concat(cells).ToArray(); }
        }

        private List<object> Items
        {
            get { return ItemsSource?.Cast<object>().ToList() ?? new List<object>(); }
        }

        public void NotifyRowTapped(int index, Cell cell = null)
        {
            var item = Items[index];
            SelectedItem = item;
            (cell ?? cells[index]).SendTapped();
            ItemTapped?.Invoke(this, new ItemTappedEventArgs(null, item, index));
        }

        /// <summary>
        /// Does nothing in this stub: no scrolling or layout takes place.
        /// </summary>
        public void ScrollTo(object item, ScrollToPosition position, bool animated)
        {
        }

        public void BeginRefresh()
        {
            IsRefreshing = true;
            Refreshing?.Invoke(this, EventArgs.Empty);
        }

        private object Adopt(object value)
        {
            if (value is Element element)
            {
                element.Parent = this;
            }
            return value;
        }

        private void OnItemsSourceChanged(INotifyCollectionChanged oldItems, INotifyCollectionChanged newItems)
        {
            if (oldItems != null)
            {
                oldItems.CollectionChanged -= OnCollectionChanged;
            }
            if (newItems != null)
            {
                newItems.CollectionChanged += OnCollectionChanged;
            }
            Realise();
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Realise();
        }

        private void Realise()
        {
            var realised = new List<Cell>();
            foreach (var item in Items)
            {
                var template = ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, this) : ItemTemplate;
                var cell = template?.CreateContent() as Cell ?? new TextCell { Text = item?.ToString() };
                cell.Parent = this;
                cell.BindingContext = item;
                realised.Add(cell);
            }
            cells = realised;
        }
    }

    public class ItemTappedEventArgs : EventArgs
    {
        public ItemTappedEventArgs(object group, object item, int itemIndex)
        {
            Group = group;
            Item = item;
            ItemIndex = itemIndex;
        }

        public object Group { get; }

        public object Item { get; }

        public int ItemIndex { get; }
    }

    public class SelectedItemChangedEventArgs : EventArgs
    {
        public SelectedItemChangedEventArgs(object selectedItem, int selectedItemIndex)
        {
            SelectedItem = selectedItem;
            SelectedItemIndex = selectedItemIndex;
        }

        public object SelectedItem { get; }

        public int SelectedItemIndex { get; }
    }
}
