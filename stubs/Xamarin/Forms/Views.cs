// Stands in for the Xamarin.Forms elements, views, layouts and their value types (no rendering).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Input;

namespace Xamarin.Forms
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ContentPropertyAttribute : Attribute
    {
        public ContentPropertyAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    /// <summary>
    /// A plain string-keyed dictionary here, with no MergedDictionaries or Source, unlike the
    /// Xamarin.Forms ResourceDictionary.
    /// </summary>
    public class ResourceDictionary : Dictionary<string, object>
    {
    }

    public static class NameScopeExtensions
    {
        public static T FindByName<T>(this Element element, string name)
        {
            return (T)element.FindByName(name);
        }
    }

    internal sealed class ElementCollection<T> : ObservableCollection<T>
    {
        private readonly Element owner;
        private readonly Action<T> added;

        public ElementCollection(Element owner, Action<T> added = null)
        {
            this.owner = owner;
            this.added = added;
        }

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            if (item is Element element)
            {
                element.Parent = owner;
            }
            added?.Invoke(item);
        }

        protected override void RemoveItem(int index)
        {
            if (this[index] is Element element)
            {
                element.Parent = null;
            }
            base.RemoveItem(index);
        }
    }

    public class Element : BindableObject
    {
        private Element parent;

        public Element Parent
        {
            get { return parent; }
            set
            {
                parent = value;
                if (value != null)
                {
                    SetInheritedContext(value.BindingContext);
                }
            }
        }

        public string StyleId { get; set; }

        public virtual IReadOnlyList<Element> LogicalChildren
        {
            get { return new Element[0]; }
        }

        internal Dictionary<string, object> NameScope { get; set; }

        internal virtual IEnumerable<Element> ContextChildren
        {
            get { return LogicalChildren; }
        }

        public object FindByName(string name)
        {
            for (var e = this; e != null; e = e.Parent)
            {
                if (e.NameScope != null)
                {
                    return e.NameScope.TryGetValue(name, out var found) ? found : null;
                }
            }
            return null;
        }

        protected override void OnBindingContextChanged()
        {
            foreach (var child in ContextChildren.ToList())
            {
                child.SetInheritedContext(BindingContext);
            }
            base.OnBindingContextChanged();
        }

        internal static Element[] Of(params object[] items)
        {
            return items.OfType<Element>().ToArray();
        }
    }

    public class VisualElement : Element
    {
        public static readonly BindableProperty IsVisibleProperty = BindableProperty.Create(nameof(IsVisible), typeof(bool), typeof(VisualElement), true);
        public static readonly BindableProperty IsEnabledProperty = BindableProperty.Create(nameof(IsEnabled), typeof(bool), typeof(VisualElement), true);
        public static readonly BindableProperty BackgroundColorProperty = BindableProperty.Create(nameof(BackgroundColor), typeof(Color), typeof(VisualElement), Color.Default);

        public bool IsVisible
        {
            get { return (bool)GetValue(IsVisibleProperty); }
            set { SetValue(IsVisibleProperty, value); }
        }

        public bool IsEnabled
        {
            get { return (bool)GetValue(IsEnabledProperty); }
            set { SetValue(IsEnabledProperty, value); }
        }

        public Color BackgroundColor
        {
            get { return (Color)GetValue(BackgroundColorProperty); }
            set { SetValue(BackgroundColorProperty, value); }
        }

        public ResourceDictionary Resources { get; set; } = new ResourceDictionary();

        public INavigation Navigation
        {
            get
            {
                for (Element e = this; e != null; e = e.Parent)
                {
                    if (e is NavigationPage page)
                    {
                        return page.Proxy;
                    }
                }
                return NavigationProxy.Modal;
            }
        }
    }

    public class View : VisualElement
    {
        public View()
        {
            GestureRecognizers = new ElementCollection<IGestureRecognizer>(this);
        }

        public IList<IGestureRecognizer> GestureRecognizers { get; }

        internal override IEnumerable<Element> ContextChildren
        {
            get { return base.ContextChildren.Concat(GestureRecognizers.OfType<Element>()); }
        }
    }

    [ContentProperty("Children")]
    public abstract class Layout<T> : View where T : View
    {
        protected Layout()
        {
            Children = new ElementCollection<T>(this);
        }

        public IList<T> Children { get; }

        public override IReadOnlyList<Element> LogicalChildren
        {
            get { return Children.ToArray(); }
        }
    }

    /// <summary>
    /// No Orientation or Spacing here, unlike the Xamarin.Forms StackLayout.
    /// </summary>
    public class StackLayout : Layout<View>
    {
    }

    /// <summary>
    /// Grid adds nothing to Layout&lt;View&gt; in this stub: there are no RowDefinitions,
    /// ColumnDefinitions or attached Row and Column properties, which Xamarin.Forms provides.
    /// </summary>
    public class Grid : Layout<View>
    {
    }

    [ContentProperty("Content")]
    public class ContentView : View
    {
        private View content;

        public View Content
        {
            get { return content; }
            set
            {
                content = value;
                if (value != null)
                {
                    value.Parent = this;
                }
            }
        }

        public override IReadOnlyList<Element> LogicalChildren
        {
            get { return Of(content); }
        }
    }

    public class Frame : ContentView
    {
    }

    public class ScrollView : ContentView
    {
    }

    [ContentProperty("Text")]
    public class Label : View
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(Label));
        private FormattedString formattedText;

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        /// <summary>
        /// TextColor is a plain property here, not bindable as in Xamarin.Forms, so a binding
        /// cannot target it. The same holds for other auto-properties in this file that are
        /// bindable in Xamarin.Forms, such as Button.TextColor, Placeholder and
        /// ActivityIndicator.IsRunning.
        /// </summary>
        public Color TextColor { get; set; } = Color.Default;

        public FormattedString FormattedText
        {
            get { return formattedText; }
            set
            {
                formattedText = value;
                if (value != null)
                {
                    value.Parent = this;
                }
            }
        }

        internal override IEnumerable<Element> ContextChildren
        {
            get { return base.ContextChildren.Concat(Of(formattedText)); }
        }
    }

    [ContentProperty("Spans")]
    public class FormattedString : Element
    {
        public FormattedString()
        {
            Spans = new ElementCollection<Span>(this);
        }

        public IList<Span> Spans { get; }

        internal override IEnumerable<Element> ContextChildren
        {
            get { return Spans; }
        }

        public override string ToString()
        {
            return string.Concat(Spans.Select(s => s.Text));
        }
    }

    [ContentProperty("Text")]
    public class Span : Element
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(Span));

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }
    }

    public class Button : View
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(Button));
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(Button));
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(Button));

        public event EventHandler Clicked;

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        /// <summary>
        /// Unlike Xamarin.Forms, the button does not follow the command's CanExecute or
        /// CanExecuteChanged to set IsEnabled. SendClicked only checks CanExecute before calling
        /// Execute, and it still raises Clicked when CanExecute returns false.
        /// </summary>
        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public object CommandParameter
        {
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }

        public Color TextColor { get; set; } = Color.Default;

        public ImageSource ImageSource { get; set; }

        public void SendClicked()
        {
            if (!IsEnabled)
            {
                return;
            }
            if (Command != null && Command.CanExecute(CommandParameter))
            {
                Command.Execute(CommandParameter);
            }
            Clicked?.Invoke(this, EventArgs.Empty);
        }
    }

    public class InputView : View
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(InputView), null, BindingMode.TwoWay, null,
            (b, o, n) => ((InputView)b).TextChanged?.Invoke(b, new TextChangedEventArgs((string)o, (string)n)));

        public event EventHandler<TextChangedEventArgs> TextChanged;

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public string Placeholder { get; set; }

        public Keyboard Keyboard { get; set; } = Keyboard.Default;
    }

    public class Entry : InputView
    {
        public event EventHandler Completed;

        public bool IsPassword { get; set; }

        public void SendCompleted()
        {
            Completed?.Invoke(this, EventArgs.Empty);
        }
    }

    public class Editor : InputView
    {
    }

    public class SearchBar : InputView
    {
    }

    public class Switch : View
    {
        public static readonly BindableProperty IsToggledProperty = BindableProperty.Create(nameof(IsToggled), typeof(bool), typeof(Switch), false, BindingMode.TwoWay, null,
            (b, o, n) => ((Switch)b).Toggled?.Invoke(b, new ToggledEventArgs((bool)n)));

        public event EventHandler<ToggledEventArgs> Toggled;

        public bool IsToggled
        {
            get { return (bool)GetValue(IsToggledProperty); }
            set { SetValue(IsToggledProperty, value); }
        }
    }

    /// <summary>
    /// Picker here has no Items string list, only ItemsSource, unlike Xamarin.Forms.
    /// </summary>
    public class Picker : View
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IList), typeof(Picker), null, BindingMode.OneWay, null,
            (b, o, n) => ((Picker)b).SelectedIndex = -1);
        public static readonly BindableProperty SelectedIndexProperty = BindableProperty.Create(nameof(SelectedIndex), typeof(int), typeof(Picker), -1, BindingMode.TwoWay, null,
            (b, o, n) => ((Picker)b).OnSelectedIndexChanged());
        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(Picker), null, BindingMode.TwoWay, null,
            (b, o, n) => ((Picker)b).SelectedIndex = ((Picker)b).ItemsSource?.IndexOf(n) ?? -1);

        public event EventHandler SelectedIndexChanged;

        public string Title { get; set; }

        public IList ItemsSource
        {
            get { return (IList)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public int SelectedIndex
        {
            get { return (int)GetValue(SelectedIndexProperty); }
            set { SetValue(SelectedIndexProperty, value); }
        }

        public object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        public BindingBase ItemDisplayBinding { get; set; }

        public IReadOnlyList<string> ItemsDisplay
        {
            get { return (ItemsSource ?? new object[0]).Cast<object>().Select(Display).ToList(); }
        }

        private string Display(object item)
        {
            var binding = ItemDisplayBinding as Binding;
            return binding != null && binding.TryEvaluate(item, typeof(string), null, out var value) ? System.Convert.ToString(value, CultureInfo.CurrentCulture) : item?.ToString();
        }

        private void OnSelectedIndexChanged()
        {
            var items = ItemsSource;
            SelectedItem = items != null && SelectedIndex >= 0 && SelectedIndex < items.Count ? items[SelectedIndex] : null;
            SelectedIndexChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    public class Image : View
    {
        public static readonly BindableProperty SourceProperty = BindableProperty.Create(nameof(Source), typeof(ImageSource), typeof(Image));

        public ImageSource Source
        {
            get { return (ImageSource)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }
    }

    public class ActivityIndicator : View
    {
        public bool IsRunning { get; set; }
    }

    public class BoxView : View
    {
    }

    public interface IGestureRecognizer
    {
    }

    public class GestureRecognizer : Element, IGestureRecognizer
    {
    }

    public sealed class TapGestureRecognizer : GestureRecognizer
    {
        public event EventHandler Tapped;

        /// <summary>
        /// Command and CommandParameter are plain properties here, unlike the bindable ones in
        /// Xamarin.Forms. NumberOfTapsRequired is absent.
        /// </summary>
        public ICommand Command { get; set; }

        public object CommandParameter { get; set; }

        public void SendTapped(View sender)
        {
            if (Command != null && Command.CanExecute(CommandParameter))
            {
                Command.Execute(CommandParameter);
            }
            Tapped?.Invoke(sender, new TappedEventArgs(CommandParameter));
        }
    }

    public abstract class ImageSource : Element
    {
        public static ImageSource FromFile(string file)
        {
            return new FileImageSource { File = file };
        }

        public static ImageSource FromUri(Uri uri)
        {
            return new UriImageSource { Uri = uri };
        }

        public static ImageSource FromStream(Func<Stream> stream)
        {
            return new StreamImageSource { Stream = stream };
        }

        public static implicit operator ImageSource(string source)
        {
            return Uri.TryCreate(source, UriKind.Absolute, out var uri) && uri.Scheme != "file" ? FromUri(uri) : FromFile(source);
        }

        public static implicit operator ImageSource(Uri uri)
        {
            return FromUri(uri);
        }
    }

    public sealed class FileImageSource : ImageSource
    {
        public string File { get; set; }

        public static implicit operator FileImageSource(string file)
        {
            return new FileImageSource { File = file };
        }
    }

    public sealed class UriImageSource : ImageSource
    {
        public Uri Uri { get; set; }
    }

    public sealed class StreamImageSource : ImageSource
    {
        public Func<Stream> Stream { get; set; }
    }

    public sealed class FontImageSource : ImageSource
    {
        /// <summary>
        /// Only Glyph is kept; the Xamarin.Forms FontImageSource also has FontFamily, Color and
        /// Size.
        /// </summary>
        public string Glyph { get; set; }
    }

    /// <summary>
    /// Components are stored as given, without the clamp to the 0 to 1 range that Xamarin.Forms
    /// applies, so new Color(2, 0, 0, 1) keeps R at 2. Only a few of the Xamarin.Forms named colors
    /// are defined.
    /// </summary>
    public readonly record struct Color(double R, double G, double B, double A)
    {
        public static Color Default { get; } = new Color(-1, -1, -1, -1);

        public static Color Transparent { get; } = new Color(1, 1, 1, 0);

        public static Color White { get; } = new Color(1, 1, 1, 1);

        public static Color Black { get; } = new Color(0, 0, 0, 1);

        public static Color Red { get; } = FromHex("#FF0000");

        public static Color Green { get; } = FromHex("#008000");

        public static Color Blue { get; } = FromHex("#0000FF");

        public static Color Gray { get; } = FromHex("#808080");

        public static Color LightGray { get; } = FromHex("#D3D3D3");

        public static Color Yellow { get; } = FromHex("#FFFF00");

        public static Color Orange { get; } = FromHex("#FFA500");

        public static Color FromRgb(int r, int g, int b)
        {
            return new Color(r / 255.0, g / 255.0, b / 255.0, 1);
        }

        public static Color FromHex(string hex)
        {
            var digits = (hex ?? "").TrimStart('#');
            if (digits.Length == 3 || digits.Length == 4)
            {
                digits = string.Concat(digits.Select(c => new string(c, 2)));
            }
            if ((digits.Length != 6 && digits.Length != 8) || !uint.TryParse(digits, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var v))
            {
                return Default;
            }
            if (digits.Length == 6)
            {
                v |= 0xFF000000;
            }
            return new Color(((v >> 16) & 255) / 255.0, ((v >> 8) & 255) / 255.0, (v & 255) / 255.0, (v >> 24) / 255.0);
        }
    }

    /// <summary>
    /// No implicit conversion from double exists here, unlike Xamarin.Forms, so a uniform margin
    /// needs new Thickness(10) rather than a bare 10.
    /// </summary>
    public readonly record struct Thickness(double Left, double Top, double Right, double Bottom)
    {
        public Thickness(double uniformSize) : this(uniformSize, uniformSize, uniformSize, uniformSize)
        {
        }

        public Thickness(double horizontalSize, double verticalSize) : this(horizontalSize, verticalSize, horizontalSize, verticalSize)
        {
        }
    }

    /// <summary>
    /// Each named keyboard is a separate bare instance with no flags, and Keyboard.Create is
    /// absent, unlike Xamarin.Forms.
    /// </summary>
    public class Keyboard
    {
        public static Keyboard Default { get; } = new Keyboard();

        public static Keyboard Numeric { get; } = new Keyboard();

        public static Keyboard Telephone { get; } = new Keyboard();

        public static Keyboard Email { get; } = new Keyboard();

        public static Keyboard Text { get; } = new Keyboard();

        public static Keyboard Plain { get; } = new Keyboard();

        public static Keyboard Chat { get; } = new Keyboard();

        public static Keyboard Url { get; } = new Keyboard();
    }

    public class TextChangedEventArgs : EventArgs
    {
        public TextChangedEventArgs(string oldTextValue, string newTextValue)
        {
            OldTextValue = oldTextValue;
            NewTextValue = newTextValue;
        }

        public string OldTextValue { get; }

        public string NewTextValue { get; }
    }

    public class ToggledEventArgs : EventArgs
    {
        public ToggledEventArgs(bool value)
        {
            Value = value;
        }

        public bool Value { get; }
    }

    public class TappedEventArgs : EventArgs
    {
        public TappedEventArgs(object parameter)
        {
            Parameter = parameter;
        }

        public object Parameter { get; }
    }
}
