// Stands in for Xamarin.Forms bindable objects, bindings, converters and commands.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Input;

namespace Xamarin.Forms
{
    /// <summary>
    /// Imitates the Xamarin.Forms binding layer with plain reflection: a binding resolves a dotted
    /// property path against its source, listens to PropertyChanged on each step of the path,
    /// reapplies itself when one fires, and writes back for two-way bindings. Compared with
    /// Xamarin.Forms the surface is smaller: there is no PropertyChanging event, no coercion or
    /// default-value creator, and no FallbackValue or TargetNullValue on bindings.
    /// </summary>
    public enum BindingMode
    {
        Default,
        TwoWay,
        OneWay,
        OneWayToSource,
        OneTime
    }

    public enum RelativeBindingSourceMode
    {
        TemplatedParent,
        Self,
        FindAncestor,
        FindAncestorBindingContext
    }

    public delegate void BindingPropertyChangedDelegate(BindableObject bindable, object oldValue, object newValue);

    public delegate bool ValidateValueDelegate(BindableObject bindable, object value);

    public interface IValueConverter
    {
        object Convert(object value, Type targetType, object parameter, CultureInfo culture);

        object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }

    public sealed class BindableProperty
    {
        private BindableProperty(string name, Type returnType, Type declaringType, object defaultValue, BindingMode mode, ValidateValueDelegate validate, BindingPropertyChangedDelegate changed)
        {
            PropertyName = name;
            ReturnType = returnType;
            DeclaringType = declaringType;
            DefaultValue = Reflect.ConvertTo(defaultValue, returnType);
            DefaultBindingMode = mode == BindingMode.Default ? BindingMode.OneWay : mode;
            Validate = validate;
            Changed = changed;
        }

        public string PropertyName { get; }

        public Type ReturnType { get; }

        public Type DeclaringType { get; }

        public object DefaultValue { get; }

        public BindingMode DefaultBindingMode { get; }

        internal ValidateValueDelegate Validate { get; }

        internal BindingPropertyChangedDelegate Changed { get; }

        public static BindableProperty Create(string propertyName, Type returnType, Type declaringType, object defaultValue = null, BindingMode defaultBindingMode = BindingMode.OneWay, ValidateValueDelegate validateValue = null, BindingPropertyChangedDelegate propertyChanged = null)
        {
            return new BindableProperty(propertyName, returnType, declaringType, defaultValue, defaultBindingMode, validateValue, propertyChanged);
        }

        public static BindableProperty Create<TDeclarer, TPropertyType>(Expression<Func<TDeclarer, TPropertyType>> getter, TPropertyType defaultValue, BindingMode defaultBindingMode = BindingMode.OneWay) where TDeclarer : BindableObject
        {
            var name = ((MemberExpression)getter.Body).Member.Name;
            return Create(name, typeof(TPropertyType), typeof(TDeclarer), defaultValue, defaultBindingMode);
        }

        public static BindableProperty CreateAttached(string propertyName, Type returnType, Type declaringType, object defaultValue, BindingMode defaultBindingMode = BindingMode.OneWay, ValidateValueDelegate validateValue = null, BindingPropertyChangedDelegate propertyChanged = null)
        {
            return Create(propertyName, returnType, declaringType, defaultValue, defaultBindingMode, validateValue, propertyChanged);
        }
    }

    public abstract class BindableObject : INotifyPropertyChanged
    {
        private readonly Dictionary<BindableProperty, object> values = new Dictionary<BindableProperty, object>();
        private readonly List<BindingExpression> bindings = new List<BindingExpression>();
        private object context;
        private bool ownContext;

        public event PropertyChangedEventHandler PropertyChanged;

        public event EventHandler BindingContextChanged;

        public object BindingContext
        {
            get { return context; }
            set
            {
                ownContext = true;
                SetContext(value);
            }
        }

        public object GetValue(BindableProperty property)
        {
            return values.TryGetValue(property, out var value) ? value : property.DefaultValue;
        }

        public void SetValue(BindableProperty property, object value)
        {
            SetValueCore(property, value, false);
        }

        public void SetBinding(BindableProperty targetProperty, BindingBase binding)
        {
            AddBinding(targetProperty.PropertyName, targetProperty, null, binding);
        }

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected virtual void OnBindingContextChanged()
        {
            BindingContextChanged?.Invoke(this, EventArgs.Empty);
        }

        internal void AddBinding(string name, BindableProperty property, PropertyInfo clr, BindingBase binding)
        {
            var old = bindings.Find(b => b.Name == name);
            if (old != null)
            {
                old.Detach();
                bindings.Remove(old);
            }
            var expression = new BindingExpression(this, name, property, clr, (Binding)binding);
            bindings.Add(expression);
            expression.Apply();
        }

        internal void SetValueCore(BindableProperty property, object value, bool fromBinding)
        {
            if (property.Validate != null && !property.Validate(this, value))
            {
                throw new ArgumentException("Value is an invalid value for " + property.PropertyName);
            }
            var binding = fromBinding ? null : bindings.Find(b => b.Name == property.PropertyName);
            if (binding != null && !binding.IsTwoWay)
            {
                binding.Detach();
                bindings.Remove(binding);
                binding = null;
            }
            var old = GetValue(property);
            if (Equals(old, value))
            {
                return;
            }
            values[property] = value;
            binding?.WriteBack(value);
            property.Changed?.Invoke(this, old, value);
            OnPropertyChanged(property.PropertyName);
        }

        internal void SetInheritedContext(object value)
        {
            if (!ownContext)
            {
                SetContext(value);
            }
        }

        private void SetContext(object value)
        {
            context = value;
            foreach (var binding in bindings.ToArray())
            {
                binding.Apply();
            }
            OnBindingContextChanged();
        }
    }

    public abstract class BindingBase
    {
        public BindingMode Mode { get; set; }

        public string StringFormat { get; set; }
    }

    public sealed class Binding : BindingBase
    {
        public Binding()
        {
        }

        public Binding(string path, BindingMode mode = BindingMode.Default, IValueConverter converter = null, object converterParameter = null, string stringFormat = null, object source = null)
        {
            Path = path;
            Mode = mode;
            Converter = converter;
            ConverterParameter = converterParameter;
            StringFormat = stringFormat;
            Source = source;
        }

        public string Path { get; set; }

        public IValueConverter Converter { get; set; }

        public object ConverterParameter { get; set; }

        public object Source { get; set; }

        /// <summary>
        /// Only dots split the path, and FindProperty skips indexed properties, so a segment
        /// written as an indexer in brackets finds no property and the target falls back to its
        /// default value, whereas Xamarin.Forms resolves indexers in binding paths.
        /// </summary>
        internal string[] Parts
        {
            get { return string.IsNullOrWhiteSpace(Path) || Path.Trim() == "." ? new string[0] : Path.Trim().Split('.'); }
        }

        internal bool TryEvaluate(object source, Type targetType, Action<INotifyPropertyChanged, string> listen, out object value)
        {
            value = source;
            if (source == null)
            {
                return false;
            }
            foreach (var part in Parts)
            {
                if (value == null)
                {
                    return false;
                }
                if (value is INotifyPropertyChanged notifier)
                {
                    listen?.Invoke(notifier, part);
                }
                var property = Reflect.FindProperty(value.GetType(), part);
                if (property == null)
                {
                    value = null;
                    return false;
                }
                value = property.GetValue(value);
            }
            if (Converter != null)
            {
                value = Converter.Convert(value, targetType, ConverterParameter, CultureInfo.CurrentCulture);
            }
            if (StringFormat != null && (targetType == typeof(string) || targetType == typeof(object)))
            {
                value = string.Format(StringFormat, value);
            }
            return true;
        }
    }

    public sealed class RelativeSource
    {
        public RelativeBindingSourceMode Mode { get; set; } = RelativeBindingSourceMode.FindAncestor;

        public Type AncestorType { get; set; }

        public int AncestorLevel { get; set; } = 1;

        /// <summary>
        /// Mode is checked only for Self. TemplatedParent and both ancestor modes walk the Parent
        /// chain, and AncestorType alone decides whether the Element or its BindingContext is
        /// matched. AncestorLevel is never read, so the nearest match wins, whereas Xamarin.Forms
        /// skips to the AncestorLevel-th match.
        /// </summary>
        internal object Find(BindableObject target)
        {
            if (Mode == RelativeBindingSourceMode.Self)
            {
                return target;
            }
            var element = typeof(Element).IsAssignableFrom(AncestorType);
            for (var e = (target as Element)?.Parent; e != null; e = e.Parent)
            {
                if (element && AncestorType.IsInstanceOfType(e))
                {
                    return e;
                }
                if (!element && AncestorType.IsInstanceOfType(e.BindingContext))
                {
                    return e.BindingContext;
                }
            }
            return null;
        }
    }

    internal sealed class BindingExpression
    {
        private readonly BindableObject target;
        private readonly BindableProperty property;
        private readonly PropertyInfo clr;
        private readonly List<Action> detach = new List<Action>();

        public BindingExpression(BindableObject target, string name, BindableProperty property, PropertyInfo clr, Binding binding)
        {
            this.target = target;
            this.property = property;
            this.clr = clr;
            Name = name;
            Binding = binding;
        }

        public string Name { get; }

        public Binding Binding { get; }

        public bool IsTwoWay
        {
            get { return (Binding.Mode == BindingMode.Default ? property?.DefaultBindingMode : Binding.Mode) == BindingMode.TwoWay; }
        }

        private Type Type
        {
            get { return property?.ReturnType ?? clr.PropertyType; }
        }

        private object Source
        {
            get
            {
                var relative = Binding.Source as RelativeSource;
                return relative != null ? relative.Find(target) : Binding.Source ?? target.BindingContext;
            }
        }

        public void Apply()
        {
            Detach();
            object value;
            try
            {
                value = Binding.TryEvaluate(Source, Type, Listen, out var result) ? Reflect.ConvertTo(result, Type) : property != null ? property.DefaultValue : Reflect.ConvertTo(null, Type);
            }
            catch (Exception ex) when (ex is FormatException || ex is InvalidCastException || ex is OverflowException || ex is ArgumentException)
            {
                return;
            }
            if (property != null)
            {
                target.SetValueCore(property, value, true);
            }
            else if (clr.CanWrite)
            {
                clr.SetValue(target, value);
            }
        }

        public void WriteBack(object value)
        {
            var parts = Binding.Parts;
            var current = Source;
            for (int i = 0; i < parts.Length - 1 && current != null; i++)
            {
                current = Reflect.FindProperty(current.GetType(), parts[i])?.GetValue(current);
            }
            var last = parts.Length == 0 || current == null ? null : Reflect.FindProperty(current.GetType(), parts[parts.Length - 1]);
            if (last == null || !last.CanWrite)
            {
                return;
            }
            if (Binding.Converter != null)
            {
                value = Binding.Converter.ConvertBack(value, last.PropertyType, Binding.ConverterParameter, CultureInfo.CurrentCulture);
            }
            try
            {
                value = Reflect.ConvertTo(value, last.PropertyType);
            }
            catch (Exception ex) when (ex is FormatException || ex is InvalidCastException || ex is OverflowException)
            {
                return;
            }
            last.SetValue(current, value);
        }

        public void Detach()
        {
            foreach (var action in detach)
            {
                action();
            }
            detach.Clear();
        }

        private void Listen(INotifyPropertyChanged source, string part)
        {
            PropertyChangedEventHandler handler = (s, e) =>
            {
                if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == part)
                {
                    Apply();
                }
            };
            source.PropertyChanged += handler;
            detach.Add(() => source.PropertyChanged -= handler);
        }
    }

    public class Command : ICommand
    {
        private readonly Action<object> execute;
        private readonly Func<object, bool> canExecute;

        /// <summary>
        /// A null execute is accepted here and fails only when Execute runs, whereas Xamarin.Forms
        /// throws ArgumentNullException in the constructor.
        /// </summary>
        public Command(Action<object> execute, Func<object, bool> canExecute = null)
        {
            this.execute = execute;
            this.canExecute = canExecute;
        }

        public Command(Action execute, Func<bool> canExecute = null) : this(o => execute(), canExecute == null ? null : o => canExecute())
        {
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return canExecute == null || canExecute(parameter);
        }

        public void Execute(object parameter)
        {
            execute(parameter);
        }

        public void ChangeCanExecute()
        {
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    public sealed class Command<T> : Command
    {
        /// <summary>
        /// The parameter is cast directly, so a parameter of another type, or null for a value-type
        /// T, throws from CanExecute or Execute. Xamarin.Forms checks the parameter type first,
        /// returning false from CanExecute and doing nothing in Execute.
        /// </summary>
        public Command(Action<T> execute, Func<T, bool> canExecute = null) : base(o => execute((T)o), canExecute == null ? null : o => canExecute((T)o))
        {
        }
    }

    internal static class Reflect
    {
        public static PropertyInfo FindProperty(Type type, string name)
        {
            for (var t = type; t != null; t = t.BaseType)
            {
                var property = t.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (property != null && property.GetIndexParameters().Length == 0)
                {
                    return property;
                }
            }
            return null;
        }

        public static BindableProperty FindBindableProperty(Type type, string name)
        {
            return type.GetField(name + "Property", BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy)?.GetValue(null) as BindableProperty;
        }

        public static object ConvertTo(object value, Type type)
        {
            if (value == null)
            {
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            }
            if (type.IsInstanceOfType(value))
            {
                return value;
            }
            var target = Nullable.GetUnderlyingType(type) ?? type;
            if (value is string text)
            {
                return FromString(text, target);
            }
            if (target == typeof(string))
            {
                return System.Convert.ToString(value, CultureInfo.CurrentCulture);
            }
            if (target.IsEnum)
            {
                return Enum.ToObject(target, value);
            }
            return System.Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
        }

        public static object FromString(string text, Type type)
        {
            if (type == typeof(string) || type == typeof(object))
            {
                return text;
            }
            text = text.Trim();
            if (type.IsEnum)
            {
                return Enum.Parse(type, text, true);
            }
            if (type == typeof(Color))
            {
                // A name that matches no static Color member gives Color.Default here, whereas the
                // Xamarin.Forms color converter throws for an unknown name.
                return text.StartsWith("#") ? Color.FromHex(text) : StaticMember(type, text) ?? Color.Default;
            }
            if (type == typeof(Thickness))
            {
                var n = text.Split(',').Select(s => double.Parse(s, CultureInfo.InvariantCulture)).ToArray();
                return n.Length == 1 ? new Thickness(n[0]) : n.Length == 2 ? new Thickness(n[0], n[1]) : new Thickness(n[0], n[1], n[2], n[3]);
            }
            if (type == typeof(FileImageSource))
            {
                return new FileImageSource { File = text };
            }
            if (type == typeof(ImageSource))
            {
                return (ImageSource)text;
            }
            if (type == typeof(TimeSpan))
            {
                return TimeSpan.Parse(text, CultureInfo.InvariantCulture);
            }
            if (typeof(IConvertible).IsAssignableFrom(type))
            {
                return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
            }
            return StaticMember(type, text) ?? throw new FormatException("Cannot convert \"" + text + "\" to " + type.Name);
        }

        private static object StaticMember(Type type, string name)
        {
            const BindingFlags flags = BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase;
            return type.GetProperty(name, flags)?.GetValue(null) ?? type.GetField(name, flags)?.GetValue(null);
        }
    }
}
