// Stand-in for the missing Brejc.Common library: typed property values checked against a schema (the user settings).
using System;
using System.Collections.Generic;
using System.Globalization;
using Brejc.Common.Events;
using Brejc.Common.Parsing;

namespace Brejc.Common.Props
{
    public interface IProperty
    {
        IPropertyDescriptor Descriptor { get; }

        object Value { get; }
    }

    public interface IProperties
    {
        IEnumerable<string> EnumerateProperties();

        bool HasValue(string propertyId);

        object GetValue(string propertyId);

        void Set(string propertyId, object value);

        T Get<T>(string propertyId);

        /// <summary>The value, or <paramref name="defaultValue"/> when the property has none.</summary>
        T Get2<T>(string propertyId, T defaultValue = default(T));

        /// <summary>The value; throws when the property has none.</summary>
        T GetRequired<T>(string propertyId);
    }

    public interface IUserSettings : IProperties
    {
        event EventHandler<PropertiesEventArgs> PropertiesChanged;

        PropertiesSchema Schema { get; }

        bool HasProperty(string propertyId);

        IProperty GetProperty(string propertyId);

        void SetValue(string propertyId, object value);
    }

    public interface IUserSettingsProvider
    {
        void RegisterSettings(PropertiesSchemaBuilder schemaBuilder);
    }

    public interface IUserSettingsConsumer
    {
        void ConsumeSettings(PropertiesSchemaBuilder schemaBuilder, IUserSettings settings);

        void PersistSettings(IUserSettings settings);
    }

    /// <summary>
    /// Values are looked up in the bag, then in the external store (<see cref="TryGetValueFromExternalStore"/>),
    /// then in the schema defaults. With <c>strictSchema</c>, setting a property outside the schema throws.
    /// </summary>
    public class PropertiesBag : IUserSettings
    {
        private readonly PropertiesSchema schema;
        private readonly bool strictSchema;
        private readonly Dictionary<string, IProperty> properties = new Dictionary<string, IProperty>();
        private bool runtimeMode;

        public PropertiesBag(bool strictSchema)
            : this(new PropertiesSchema(), strictSchema)
        {
        }

        public PropertiesBag(PropertiesSchema schema, bool strictSchema)
        {
            this.schema = schema;
            this.strictSchema = strictSchema;
        }

        public event EventHandler<PropertiesEventArgs> PropertiesChanged;

        public PropertiesSchema Schema
        {
            get { return this.schema; }
        }

        /// <summary>The properties that have values of their own, by id.</summary>
        protected IDictionary<string, IProperty> PropertiesDictionary
        {
            get { return this.properties; }
        }

        /// <summary>From now on, changes are announced through <see cref="PropertiesChanged"/>.</summary>
        public void EnterRuntimeMode()
        {
            this.runtimeMode = true;
        }

        public IEnumerable<string> EnumerateProperties()
        {
            lock (this.properties)
            {
                return new List<string>(this.properties.Keys);
            }
        }

        public bool HasProperty(string propertyId)
        {
            return this.schema.HasProperty(propertyId);
        }

        public bool HasValue(string propertyId)
        {
            object value;
            return this.TryGetValue(propertyId, out value) && value != null;
        }

        public IProperty GetProperty(string propertyId)
        {
            object value;
            this.TryGetValue(propertyId, out value);
            IPropertyDescriptor descriptor = this.schema.GetPropertyDescriptor(propertyId)
                ?? new PropertyDescriptor(propertyId, value != null ? value.GetType() : typeof(object), null, null);
            return new Property(descriptor, value);
        }

        public object GetValue(string propertyId)
        {
            object value;
            this.TryGetValue(propertyId, out value);
            return value;
        }

        public void Set(string propertyId, object value)
        {
            this.SetValue(propertyId, value);
        }

        /// <summary>Parses the text as the property's type; a text the type's parser reports an error for throws a FormatException.</summary>
        private static object ParseText(IPropertyDescriptor descriptor, string text)
        {
            ParsingContext context = new ParsingContext();
            object value;
            if (descriptor.HasTypeHandler)
            {
                value = descriptor.TypeHandler.ParseValue(descriptor.Id, text, context);
            }
            else
            {
                value = Activator.CreateInstance(descriptor.NativeType);
                ((ISelfDescribingType)value).Parse(text, context);
            }

            if (context.HasAnyErrorsOrWarnings)
            {
                throw new FormatException(context.Errors[0].Message);
            }

            return value;
        }

        public void SetValue(string propertyId, object value)
        {
            IPropertyDescriptor descriptor = this.schema.GetPropertyDescriptor(propertyId);
            if (descriptor == null)
            {
                if (this.strictSchema)
                {
                    throw new KeyNotFoundException(string.Format(CultureInfo.InvariantCulture, "Property '{0}' is not in the schema", propertyId));
                }

                Type type = value != null ? value.GetType() : typeof(object);
                descriptor = new PropertyDescriptor(propertyId, type, this.schema.TypeHandlersRegistry.FindTypeHandler(type), null);
                this.schema.AddProperty(descriptor);
            }
            else if (value is string && descriptor.NativeType != typeof(string))
            {
                value = ParseText(descriptor, (string)value);
            }

            lock (this.properties)
            {
                this.properties[propertyId] = new Property(descriptor, value);
            }

            EventHandler<PropertiesEventArgs> handler = this.PropertiesChanged;
            if (handler != null && this.runtimeMode)
            {
                handler(this, new PropertiesEventArgs(this, new[] { propertyId }));
            }
        }

        public T Get<T>(string propertyId)
        {
            object value;
            this.TryGetValue(propertyId, out value);
            return ConvertTo<T>(value);
        }

        public T Get2<T>(string propertyId, T defaultValue = default(T))
        {
            object value;
            if (this.TryGetValue(propertyId, out value) && value != null)
            {
                return ConvertTo<T>(value);
            }

            return defaultValue;
        }

        public T GetRequired<T>(string propertyId)
        {
            object value;
            if (!this.TryGetValue(propertyId, out value) || value == null)
            {
                throw new KeyNotFoundException(string.Format(CultureInfo.InvariantCulture, "Property '{0}' has no value", propertyId));
            }

            return ConvertTo<T>(value);
        }

        /// <summary>Asks an outside store for a property value the bag does not hold.</summary>
        protected virtual bool TryGetValueFromExternalStore(string propertyId, out object value)
        {
            value = null;
            return false;
        }

        private bool TryGetValue(string propertyId, out object value)
        {
            IProperty property;
            lock (this.properties)
            {
                if (this.properties.TryGetValue(propertyId, out property))
                {
                    value = property.Value;
                    return true;
                }
            }

            IPropertyDescriptor descriptor = this.schema.GetPropertyDescriptor(propertyId);
            if (descriptor == null)
            {
                value = null;
                return false;
            }

            if (this.TryGetValueFromExternalStore(propertyId, out value))
            {
                lock (this.properties)
                {
                    this.properties[propertyId] = new Property(descriptor, value);
                }

                return true;
            }

            value = descriptor.DefaultValue;
            return true;
        }

        private static T ConvertTo<T>(object value)
        {
            if (value == null)
            {
                return default(T);
            }

            if (value is T)
            {
                return (T)value;
            }

            Type target = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            return (T)Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
        }

        private class Property : IProperty
        {
            public Property(IPropertyDescriptor descriptor, object value)
            {
                this.Descriptor = descriptor;
                this.Value = value;
            }

            public IPropertyDescriptor Descriptor { get; private set; }

            public object Value { get; private set; }
        }
    }
}
