// Stand-in for the Silverlight runtime: loads a XAML file embedded in an assembly into its component.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Xml.Linq;

namespace System.Windows
{
    internal class XamlLoader
    {
        private const string PresentationNamespace = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";
        private static readonly XNamespace XamlNamespace = "http://schemas.microsoft.com/winfx/2006/xaml";
        private static readonly string[] PresentationClrNamespaces =
        {
            "System.Windows", "System.Windows.Controls", "System.Windows.Controls.Primitives", "System.Windows.Data",
            "System.Windows.Media", "System.Windows.Media.Animation", "System.Windows.Media.Imaging",
        };

        private readonly object _component;
        private readonly List<ResourceDictionary> _outerResources;
        private readonly List<object> _building = new List<object>();
        private Dictionary<string, object> _scope = new Dictionary<string, object>();
        private FrameworkElement _scopeOwner;

        private XamlLoader(object component, List<ResourceDictionary> outerResources)
        {
            _component = component;
            _outerResources = outerResources;
        }

        /// <summary>Loads "/Assembly;component/path.xaml" into the existing component, the root of that file.</summary>
        internal static void Load(object component, Uri resourceLocator)
        {
            XDocument document;
            using (var stream = OpenResource(resourceLocator))
            {
                document = XDocument.Load(stream);
            }
            var loader = new XamlLoader(component, new List<ResourceDictionary>());
            var element = component as FrameworkElement;
            if (element != null)
            {
                element.NameScope = loader._scope;
                loader._scopeOwner = element;
            }
            loader.Apply(component, document.Root);
        }

        internal static Stream OpenResource(Uri resourceLocator)
        {
            var path = resourceLocator.OriginalString.TrimStart('/');
            const string marker = ";component/";
            var index = path.IndexOf(marker, StringComparison.OrdinalIgnoreCase);
            if (index < 0)
            {
                throw new ArgumentException("Not a component address: " + resourceLocator);
            }
            var assemblyName = path.Substring(0, index);
            var resourcePath = path.Substring(index + marker.Length);
            var assembly = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == assemblyName) ?? Assembly.Load(assemblyName);
            var name = assembly.GetManifestResourceNames().FirstOrDefault(n => string.Equals(n, resourcePath, StringComparison.OrdinalIgnoreCase));
            if (name == null)
            {
                throw new IOException("No resource " + resourcePath + " in " + assemblyName + ".");
            }
            return assembly.GetManifestResourceStream(name);
        }

        private DependencyObject LoadTemplate(XElement content)
        {
            var root = this.Create(content);
            var element = root as FrameworkElement;
            if (element != null && element.NameScope == null)
            {
                element.NameScope = _scope;
            }
            else if (element != null)
            {
                // A user control keeps the names of its own XAML and takes the template's beside them.
                foreach (var pair in _scope)
                {
                    element.NameScope[pair.Key] = pair.Value;
                }
            }
            return (DependencyObject)root;
        }

        private Type ResolveType(XName name)
        {
            var ns = name.NamespaceName;
            if (ns == PresentationNamespace)
            {
                foreach (var clrNamespace in PresentationClrNamespaces)
                {
                    var type = typeof(XamlLoader).Assembly.GetType(clrNamespace + "." + name.LocalName);
                    if (type != null)
                    {
                        return type;
                    }
                }
            }
            else if (ns.StartsWith("clr-namespace:", StringComparison.Ordinal))
            {
                // Only the clr-namespace part is used and any ;assembly= part is ignored. The type
                // is sought in the component's assembly, then the stubs' assembly, then the
                // component's referenced assemblies, unlike Silverlight, which loads the named
                // assembly.
                var fullName = ns.Substring("clr-namespace:".Length).Split(';')[0] + "." + name.LocalName;
                var assemblies = new List<Assembly> { _component.GetType().Assembly, typeof(XamlLoader).Assembly };
                assemblies.AddRange(_component.GetType().Assembly.GetReferencedAssemblies().Select(Assembly.Load));
                foreach (var assembly in assemblies)
                {
                    var type = assembly.GetType(fullName);
                    if (type != null)
                    {
                        return type;
                    }
                }
            }
            throw new InvalidOperationException("Unknown XAML type " + name + ".");
        }

        private Type ResolveTypeName(string qualifiedName, XElement context)
        {
            var colon = qualifiedName.IndexOf(':');
            var ns = colon < 0 ? context.GetDefaultNamespace() : context.GetNamespaceOfPrefix(qualifiedName.Substring(0, colon));
            return this.ResolveType(ns + qualifiedName.Substring(colon + 1));
        }

        private object Create(XElement element)
        {
            var type = this.ResolveType(element.Name);
            if (type == typeof(DataTemplate))
            {
                var content = element.Elements().First();
                var resources = this.VisibleResources();
                var component = _component;
                return new DataTemplate { Factory = () => new XamlLoader(component, resources).LoadTemplate(content) };
            }
            var obj = Activator.CreateInstance(type, true);
            var storyboard = obj as Storyboard;
            if (storyboard != null)
            {
                // Inside a data template _scopeOwner is unset, so such a storyboard's Begin
                // changes nothing, while Silverlight resolves its targets among the template's
                // names.
                storyboard.Scope = _scopeOwner;
            }
            this.Apply(obj, element);
            return obj;
        }

        private void Apply(object obj, XElement element)
        {
            _building.Add(obj);
            try
            {
                foreach (var attribute in element.Attributes())
                {
                    if (attribute.IsNamespaceDeclaration)
                    {
                        continue;
                    }
                    var local = attribute.Name.LocalName;
                    if (attribute.Name.Namespace == XamlNamespace || (local == "Name" && obj is FrameworkElement))
                    {
                        if (local == "Name")
                        {
                            this.RegisterName(attribute.Value, obj);
                        }
                        continue;
                    }
                    var dot = local.IndexOf('.');
                    var eventInfo = obj.GetType().GetEvent(local);
                    if (dot > 0)
                    {
                        var ns = attribute.Name.Namespace == XNamespace.None ? element.GetDefaultNamespace() : attribute.Name.Namespace;
                        this.SetAttached(obj, this.ResolveType(ns + local.Substring(0, dot)), local.Substring(dot + 1), attribute.Value, element);
                    }
                    else if (eventInfo != null)
                    {
                        var method = _component.GetType().GetMethod(attribute.Value, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                        if (method == null)
                        {
                            throw new InvalidOperationException("No handler " + attribute.Value + " on " + _component.GetType().Name + ".");
                        }
                        eventInfo.AddEventHandler(obj, Delegate.CreateDelegate(eventInfo.EventHandlerType, _component, method));
                    }
                    else
                    {
                        this.SetMember(obj, local, attribute.Value, element);
                    }
                }
                // Only child elements are read, so text written directly inside an element is
                // ignored, where Silverlight would pass it to the content property.
                foreach (var child in element.Elements())
                {
                    var dot = child.Name.LocalName.IndexOf('.');
                    if (dot > 0)
                    {
                        // The prefix before the dot is dropped and the property is looked up on
                        // the element's own type. An attached property written as a property
                        // element, such as ToolTipService.ToolTip, therefore fails unless that
                        // type has a property of the same name, unlike in Silverlight.
                        this.SetPropertyElement(obj, child.Name.LocalName.Substring(dot + 1), child);
                    }
                    else
                    {
                        var attribute = obj.GetType().GetCustomAttribute<ContentPropertyAttribute>(true);
                        if (attribute == null)
                        {
                            throw new InvalidOperationException(obj.GetType().Name + " takes no content.");
                        }
                        this.AddToProperty(obj, attribute.Name, this.Create(child));
                    }
                }
            }
            finally
            {
                _building.RemoveAt(_building.Count - 1);
            }
        }

        private void RegisterName(string name, object obj)
        {
            _scope[name] = obj;
            var element = obj as FrameworkElement;
            if (element != null)
            {
                element.Name = name;
            }
        }

        private void SetPropertyElement(object obj, string propertyName, XElement propertyElement)
        {
            var property = obj.GetType().GetProperty(propertyName);
            if (property == null)
            {
                throw new InvalidOperationException("No property " + propertyName + " on " + obj.GetType().Name + ".");
            }
            var dictionary = property.GetValue(obj, null) as ResourceDictionary;
            foreach (var child in propertyElement.Elements())
            {
                var value = this.Create(child);
                if (dictionary != null)
                {
                    var key = (string)child.Attribute(XamlNamespace + "Key") ?? (string)child.Attribute(XamlNamespace + "Name");
                    dictionary[key] = value;
                }
                else
                {
                    this.AddToProperty(obj, propertyName, value);
                }
            }
        }

        private void AddToProperty(object obj, string propertyName, object value)
        {
            var property = obj.GetType().GetProperty(propertyName);
            if (typeof(IList).IsAssignableFrom(property.PropertyType))
            {
                ((IList)property.GetValue(obj, null)).Add(value);
            }
            else
            {
                SetMemberValue(obj, propertyName, value);
            }
        }

        private void SetAttached(object obj, Type owner, string propertyName, string text, XElement element)
        {
            var method = owner.GetMethod("Set" + propertyName, BindingFlags.Public | BindingFlags.Static);
            if (method == null)
            {
                throw new InvalidOperationException("No attached property " + owner.Name + "." + propertyName + ".");
            }
            var value = IsMarkup(text) ? this.ParseMarkup(text, element) : text;
            method.Invoke(null, new[] { obj, ConvertValue(value, method.GetParameters()[1].ParameterType) });
        }

        private void SetMember(object obj, string name, string text, XElement element)
        {
            if (!IsMarkup(text))
            {
                SetMemberValue(obj, name, text);
                return;
            }
            var value = this.ParseMarkup(text, element);
            var binding = value as Binding;
            if (binding == null)
            {
                SetMemberValue(obj, name, value);
                return;
            }
            var dp = obj is DependencyObject ? DependencyProperty.Find(obj.GetType(), name) : null;
            if (dp == null)
            {
                throw new InvalidOperationException(name + " on " + obj.GetType().Name + " cannot be bound.");
            }
            ((DependencyObject)obj).SetBindingCore(dp, binding);
        }

        private static void SetMemberValue(object obj, string name, object value)
        {
            var dependencyObject = obj as DependencyObject;
            var dp = dependencyObject == null ? null : DependencyProperty.Find(obj.GetType(), name);
            if (dp != null)
            {
                dependencyObject.SetValue(dp, ConvertValue(value, dp.PropertyType));
                return;
            }
            var property = obj.GetType().GetProperty(name);
            if (property == null)
            {
                throw new InvalidOperationException("No property " + name + " on " + obj.GetType().Name + ".");
            }
            property.SetValue(obj, ConvertValue(value, property.PropertyType), null);
        }

        private static bool IsMarkup(string text)
        {
            // Text that starts with the {} escape is taken as a plain value but keeps both braces,
            // whereas Silverlight removes them.
            return text.StartsWith("{", StringComparison.Ordinal) && !text.StartsWith("{}", StringComparison.Ordinal);
        }

        /// <summary>{Binding ...}, {StaticResource key}, {RelativeSource ...} and {x:Null}.</summary>
        private object ParseMarkup(string text, XElement element)
        {
            var inner = text.Trim().Substring(1, text.Trim().Length - 2).Trim();
            var space = inner.IndexOf(' ');
            var kind = space < 0 ? inner : inner.Substring(0, space);
            var arguments = SplitArguments(space < 0 ? string.Empty : inner.Substring(space + 1));
            // Only these four kinds are known, so TemplateBinding and the other markup extensions
            // Silverlight accepts end in the exception below. x:Null is matched by its written
            // prefix, so a different prefix for the XAML namespace is not recognised.
            switch (kind)
            {
                case "StaticResource":
                    return this.FindResource(arguments[0]);
                case "x:Null":
                    return null;
                case "RelativeSource":
                    var relativeSource = new RelativeSource { Mode = RelativeSourceMode.FindAncestor };
                    foreach (var argument in arguments)
                    {
                        string key, value;
                        if (SplitPair(argument, out key, out value))
                        {
                            if (key == "AncestorType")
                            {
                                relativeSource.AncestorType = this.ResolveTypeName(value, element);
                            }
                        }
                        else
                        {
                            relativeSource.Mode = (RelativeSourceMode)Enum.Parse(typeof(RelativeSourceMode), argument);
                        }
                    }
                    return relativeSource;
                case "Binding":
                    var binding = new Binding();
                    foreach (var argument in arguments)
                    {
                        string key, value;
                        if (!SplitPair(argument, out key, out value))
                        {
                            binding.Path = new PropertyPath(argument);
                            continue;
                        }
                        object parsed = IsMarkup(value) ? this.ParseMarkup(value, element) : value.Trim('\'');
                        switch (key)
                        {
                            case "Path": binding.Path = new PropertyPath((string)parsed); break;
                            case "Mode": binding.Mode = (BindingMode)Enum.Parse(typeof(BindingMode), (string)parsed); break;
                            case "Source": binding.Source = parsed; break;
                            case "RelativeSource": binding.RelativeSource = (RelativeSource)parsed; break;
                            case "Converter": binding.Converter = (IValueConverter)parsed; break;
                            case "ConverterParameter": binding.ConverterParameter = parsed; break;
                            case "StringFormat": binding.StringFormat = (string)parsed; break;
                            // ElementName, FallbackValue, TargetNullValue and the other Binding
                            // settings that Silverlight accepts throw here.
                            default: throw new InvalidOperationException("Unknown binding setting " + key + ".");
                        }
                    }
                    return binding;
                default:
                    throw new InvalidOperationException("Unknown markup " + text + ".");
            }
        }

        private static List<string> SplitArguments(string text)
        {
            var result = new List<string>();
            var current = new StringBuilder();
            int depth = 0;
            bool quoted = false;
            foreach (var c in text)
            {
                if (c == '\'')
                {
                    quoted = !quoted;
                }
                else if (!quoted && c == '{')
                {
                    depth++;
                }
                else if (!quoted && c == '}')
                {
                    depth--;
                }
                if (c == ',' && depth == 0 && !quoted)
                {
                    result.Add(current.ToString().Trim());
                    current.Clear();
                }
                else
                {
                    current.Append(c);
                }
            }
            if (current.ToString().Trim().Length > 0)
            {
                result.Add(current.ToString().Trim());
            }
            return result;
        }

        private static bool SplitPair(string argument, out string key, out string value)
        {
            var equals = argument.IndexOf('=');
            var brace = argument.IndexOf('{');
            if (equals < 0 || (brace >= 0 && brace < equals))
            {
                key = value = null;
                return false;
            }
            key = argument.Substring(0, equals).Trim();
            value = argument.Substring(equals + 1).Trim();
            return true;
        }

        /// <summary>The resources of the elements being built, innermost first, then those around a template.</summary>
        private List<ResourceDictionary> VisibleResources()
        {
            var result = new List<ResourceDictionary>();
            for (int i = _building.Count - 1; i >= 0; i--)
            {
                var element = _building[i] as FrameworkElement;
                var application = _building[i] as Application;
                if (element != null)
                {
                    result.Add(element.Resources);
                }
                else if (application != null)
                {
                    result.Add(application.Resources);
                }
            }
            result.AddRange(_outerResources);
            return result;
        }

        private object FindResource(string key)
        {
            var dictionaries = this.VisibleResources();
            if (Application.Current != null)
            {
                dictionaries.Add(Application.Current.Resources);
            }
            foreach (var dictionary in dictionaries)
            {
                object value;
                if (dictionary.TryGetValue(key, out value))
                {
                    return value;
                }
            }
            throw new InvalidOperationException("Cannot find the resource " + key + ".");
        }

        /// <summary>Converts XAML text or a bound value to the type of the property that takes it.</summary>
        internal static object ConvertValue(object value, Type type)
        {
            var underlying = Nullable.GetUnderlyingType(type);
            if (value == null)
            {
                return type.IsValueType && underlying == null ? Activator.CreateInstance(type) : null;
            }
            type = underlying ?? type;
            if (type.IsInstanceOfType(value))
            {
                return value;
            }
            if (type == typeof(string))
            {
                return Convert.ToString(value, CultureInfo.CurrentCulture);
            }
            var text = value as string;
            if (text == null)
            {
                if (type == typeof(ImageSource) && value is Uri)
                {
                    return new BitmapImage((Uri)value);
                }
                if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(type) && !type.IsEnum)
                {
                    return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
                }
                return value;
            }
            if (type == typeof(double))
            {
                return text == "Auto" ? double.NaN : double.Parse(text, CultureInfo.InvariantCulture);
            }
            if (type.IsEnum)
            {
                return Enum.Parse(type, text, true);
            }
            if (type.IsPrimitive)
            {
                return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
            }
            if (type == typeof(Thickness))
            {
                var n = text.Split(',').Select(s => double.Parse(s, CultureInfo.InvariantCulture)).ToArray();
                return n.Length == 1 ? new Thickness(n[0]) : n.Length == 2 ? new Thickness(n[0], n[1], n[0], n[1]) : new Thickness(n[0], n[1], n[2], n[3]);
            }
            if (type == typeof(GridLength))
            {
                if (text == "Auto")
                {
                    return GridLength.Auto;
                }
                if (text.EndsWith("*", StringComparison.Ordinal))
                {
                    return new GridLength(text == "*" ? 1 : double.Parse(text.TrimEnd('*'), CultureInfo.InvariantCulture), GridUnitType.Star);
                }
                return new GridLength(double.Parse(text, CultureInfo.InvariantCulture));
            }
            if (type == typeof(TimeSpan))
            {
                return TimeSpan.Parse(text, CultureInfo.InvariantCulture);
            }
            // Only TimeSpan text is read, so the Automatic and Forever values that Silverlight
            // accepts for a Duration fail to parse.
            if (type == typeof(Duration))
            {
                return new Duration(TimeSpan.Parse(text, CultureInfo.InvariantCulture));
            }
            if (type == typeof(Uri))
            {
                return new Uri(text, UriKind.RelativeOrAbsolute);
            }
            if (type == typeof(ImageSource))
            {
                return new BitmapImage(new Uri(text, UriKind.RelativeOrAbsolute));
            }
            if (type == typeof(Color))
            {
                return ParseColor(text);
            }
            if (type == typeof(Brush) || type == typeof(SolidColorBrush))
            {
                return new SolidColorBrush(ParseColor(text));
            }
            if (type == typeof(object))
            {
                return text;
            }
            var named = NamedValue(type, text);
            if (named == null)
            {
                throw new InvalidOperationException("Cannot convert \"" + text + "\" to " + type.Name + ".");
            }
            return named;
        }

        private static Color ParseColor(string text)
        {
            if (text.StartsWith("#", StringComparison.Ordinal))
            {
                var hex = text.Substring(1);
                if (hex.Length == 6)
                {
                    hex = "FF" + hex;
                }
                var n = uint.Parse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
                return Color.FromArgb((byte)(n >> 24), (byte)(n >> 16), (byte)(n >> 8), (byte)n);
            }
            // Colour names resolve only through static members of Color or of the stub Colors
            // class, so a Silverlight colour name missing there fails instead of giving a colour.
            return (Color)NamedValue(typeof(Color), text);
        }

        /// <summary>A static member of that name on the type or on its plural holder (Colors, Cursors).</summary>
        private static object NamedValue(Type type, string name)
        {
            foreach (var holder in new[] { type, type.Assembly.GetType(type.FullName + "s") })
            {
                var property = holder == null ? null : holder.GetProperty(name, BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase);
                if (property != null)
                {
                    return property.GetValue(null, null);
                }
                var field = holder == null ? null : holder.GetField(name, BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase);
                if (field != null)
                {
                    return field.GetValue(null);
                }
            }
            return null;
        }
    }
}
