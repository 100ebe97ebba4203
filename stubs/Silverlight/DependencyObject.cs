// Stand-in for the Silverlight runtime: dependency properties and the objects that hold them.
using System;
using System.Collections.Generic;
using System.Windows.Data;

namespace System.Windows
{
    public delegate void PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e);

    public class PropertyMetadata
    {
        public PropertyMetadata(object defaultValue) : this(defaultValue, null) { }

        public PropertyMetadata(object defaultValue, PropertyChangedCallback propertyChangedCallback)
        {
            this.DefaultValue = defaultValue;
            this.PropertyChangedCallback = propertyChangedCallback;
        }

        public object DefaultValue { get; private set; }

        public PropertyChangedCallback PropertyChangedCallback { get; private set; }
    }

    public class DependencyPropertyChangedEventArgs : EventArgs
    {
        internal DependencyPropertyChangedEventArgs(DependencyProperty property, object oldValue, object newValue)
        {
            this.Property = property;
            this.OldValue = oldValue;
            this.NewValue = newValue;
        }

        public DependencyProperty Property { get; private set; }
        public object OldValue { get; private set; }
        public object NewValue { get; private set; }
    }

    public class DependencyProperty
    {
        private static readonly Dictionary<Type, Dictionary<string, DependencyProperty>> _registry = new Dictionary<Type, Dictionary<string, DependencyProperty>>();

        private DependencyProperty(string name, Type propertyType, Type ownerType, PropertyMetadata metadata)
        {
            this.Name = name;
            this.PropertyType = propertyType;
            this.OwnerType = ownerType;
            this.Metadata = metadata ?? new PropertyMetadata(null);
        }

        internal string Name { get; private set; }
        internal Type PropertyType { get; private set; }
        internal Type OwnerType { get; private set; }
        internal PropertyMetadata Metadata { get; private set; }

        /// <summary>Inherited from the parent element when not set locally (DataContext).</summary>
        internal bool Inherits { get; set; }

        internal object DefaultValue
        {
            get
            {
                var value = this.Metadata.DefaultValue;
                if (value == null && this.PropertyType.IsValueType && Nullable.GetUnderlyingType(this.PropertyType) == null)
                {
                    value = Activator.CreateInstance(this.PropertyType);
                }
                return value;
            }
        }

        public static DependencyProperty Register(string name, Type propertyType, Type ownerType, PropertyMetadata typeMetadata)
        {
            var dp = new DependencyProperty(name, propertyType, ownerType, typeMetadata);
            lock (_registry)
            {
                Dictionary<string, DependencyProperty> byName;
                if (!_registry.TryGetValue(ownerType, out byName))
                {
                    byName = new Dictionary<string, DependencyProperty>();
                    _registry[ownerType] = byName;
                }
                if (byName.ContainsKey(name))
                {
                    throw new ArgumentException("A property named " + name + " is already registered on " + ownerType.Name + ".");
                }
                byName[name] = dp;
            }
            return dp;
        }

        public static DependencyProperty RegisterAttached(string name, Type propertyType, Type ownerType, PropertyMetadata defaultMetadata)
        {
            return Register(name, propertyType, ownerType, defaultMetadata);
        }

        /// <summary>Finds the property of that name on the type or its base types.</summary>
        internal static DependencyProperty Find(Type type, string name)
        {
            // Static fields are set on first use of the type, so registration may not have run yet.
            for (var t = type; t != null; t = t.BaseType)
            {
                System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(t.TypeHandle);
            }
            lock (_registry)
            {
                for (var t = type; t != null; t = t.BaseType)
                {
                    Dictionary<string, DependencyProperty> byName;
                    DependencyProperty dp;
                    if (_registry.TryGetValue(t, out byName) && byName.TryGetValue(name, out dp))
                    {
                        return dp;
                    }
                }
            }
            return null;
        }

        /// <summary>Registers a property of a stand-in element, with an optional change handler.</summary>
        internal static DependencyProperty Reg<TOwner, TValue>(string name, object defaultValue = null, Action<TOwner, DependencyPropertyChangedEventArgs> changed = null)
            where TOwner : DependencyObject
        {
            PropertyChangedCallback callback = null;
            if (changed != null)
            {
                callback = (d, e) => changed((TOwner)d, e);
            }
            return Register(name, typeof(TValue), typeof(TOwner), new PropertyMetadata(defaultValue, callback));
        }
    }

    public class DependencyObject
    {
        private readonly Dictionary<DependencyProperty, object> _values = new Dictionary<DependencyProperty, object>();
        private Dictionary<DependencyProperty, BindingExpression> _bindings;

        /// <summary>Raised after any property value changes, for the bindings that read this object.</summary>
        internal event Action<DependencyObject, DependencyProperty> ValueChanged;

        public System.Windows.Threading.Dispatcher Dispatcher
        {
            get { return Deployment.Current.Dispatcher; }
        }

        /// <summary>
        /// Reading from any thread works in this stub, while Silverlight throws an invalid
        /// cross-thread access error when a dependency object is read off its own thread.
        /// </summary>
        public object GetValue(DependencyProperty dp)
        {
            object value;
            if (_values.TryGetValue(dp, out value))
            {
                return value;
            }
            return this.GetUnsetValue(dp);
        }

        internal virtual object GetUnsetValue(DependencyProperty dp)
        {
            return dp.DefaultValue;
        }

        /// <summary>
        /// This stub makes no type check and no thread check, and it leaves any binding on the
        /// property in place. Silverlight throws for a value of the wrong type or a call from
        /// another thread, and there a local value replaces a OneWay binding.
        /// </summary>
        public void SetValue(DependencyProperty dp, object value)
        {
            var oldValue = this.GetValue(dp);
            _values[dp] = value;
            if (!object.Equals(oldValue, value))
            {
                this.OnValueChanged(dp, oldValue, value);
            }
        }

        internal virtual void OnValueChanged(DependencyProperty dp, object oldValue, object newValue)
        {
            var callback = dp.Metadata.PropertyChangedCallback;
            if (callback != null)
            {
                callback(this, new DependencyPropertyChangedEventArgs(dp, oldValue, newValue));
            }
            BindingExpression expression;
            if (_bindings != null && _bindings.TryGetValue(dp, out expression))
            {
                expression.TargetChanged(newValue);
            }
            var handler = this.ValueChanged;
            if (handler != null)
            {
                handler(this, dp);
            }
        }

        internal BindingExpression SetBindingCore(DependencyProperty dp, Binding binding)
        {
            if (_bindings == null)
            {
                _bindings = new Dictionary<DependencyProperty, BindingExpression>();
            }
            BindingExpression old;
            if (_bindings.TryGetValue(dp, out old))
            {
                old.Detach();
            }
            var expression = new BindingExpression(this, dp, binding);
            _bindings[dp] = expression;
            expression.Refresh();
            return expression;
        }

        /// <summary>Evaluates the bindings on this object again, all but the one on the property given.</summary>
        internal void RefreshBindings(DependencyProperty except = null)
        {
            if (_bindings != null)
            {
                foreach (var pair in new List<KeyValuePair<DependencyProperty, BindingExpression>>(_bindings))
                {
                    if (pair.Key != except)
                    {
                        pair.Value.Refresh();
                    }
                }
            }
        }
    }
}
