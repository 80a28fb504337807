// Stand-in for the missing Brejc.Common library: property descriptors, the schema that holds them and its builder.
using System;
using System.Collections.Generic;

namespace Brejc.Common.Props
{
    public interface IPropertyDescriptor
    {
        string Id { get; }

        Type NativeType { get; }

        bool HasTypeHandler { get; }

        ITypeHandler TypeHandler { get; }

        object DefaultValue { get; }

        /// <summary>Metadata value by key ("description", "hidden", "private"...); null when not set.</summary>
        string this[string key] { get; }

        bool HasMetadata(string key);
    }

    public class PropertyDescriptor : IPropertyDescriptor
    {
        private readonly Dictionary<string, string> metadata = new Dictionary<string, string>();

        public PropertyDescriptor(string id, Type nativeType, ITypeHandler typeHandler, object defaultValue)
        {
            this.Id = id;
            this.NativeType = nativeType;
            this.TypeHandler = typeHandler;
            this.DefaultValue = defaultValue;
        }

        public string Id { get; private set; }

        public Type NativeType { get; private set; }

        public ITypeHandler TypeHandler { get; private set; }

        public bool HasTypeHandler
        {
            get { return this.TypeHandler != null; }
        }

        public object DefaultValue { get; private set; }

        public string this[string key]
        {
            get
            {
                string value;
                return this.metadata.TryGetValue(key, out value) ? value : null;
            }

            set
            {
                this.metadata[key] = value;
            }
        }

        public bool HasMetadata(string key)
        {
            return this.metadata.ContainsKey(key);
        }
    }

    public class PropertiesSchema
    {
        private readonly Dictionary<string, IPropertyDescriptor> descriptors = new Dictionary<string, IPropertyDescriptor>();
        private readonly ITypeHandlersRegistry typeHandlersRegistry;

        public PropertiesSchema()
            : this(new TypeHandlersRegistry())
        {
        }

        public PropertiesSchema(ITypeHandlersRegistry typeHandlersRegistry)
        {
            this.typeHandlersRegistry = typeHandlersRegistry;
        }

        public ITypeHandlersRegistry TypeHandlersRegistry
        {
            get { return this.typeHandlersRegistry; }
        }

        public bool HasProperty(string propertyId)
        {
            lock (this.descriptors)
            {
                return this.descriptors.ContainsKey(propertyId);
            }
        }

        /// <summary>Returns null for a property that is not in the schema.</summary>
        public IPropertyDescriptor GetPropertyDescriptor(string propertyId)
        {
            lock (this.descriptors)
            {
                IPropertyDescriptor descriptor;
                return this.descriptors.TryGetValue(propertyId, out descriptor) ? descriptor : null;
            }
        }

        public IEnumerable<IPropertyDescriptor> ListProperties()
        {
            lock (this.descriptors)
            {
                return new List<IPropertyDescriptor>(this.descriptors.Values);
            }
        }

        public void AddProperty(IPropertyDescriptor descriptor)
        {
            lock (this.descriptors)
            {
                this.descriptors[descriptor.Id] = descriptor;
            }
        }
    }

    /// <summary>
    /// Adds properties to a schema: <c>builder.Add&lt;bool&gt;("id", true).Hidden.Add&lt;string&gt;("id2").Finish()</c>.
    /// </summary>
    public class PropertiesSchemaBuilder
    {
        private readonly PropertiesSchema schema;
        private PropertyDescriptor current;

        public PropertiesSchemaBuilder(PropertiesSchema schema)
        {
            this.schema = schema;
        }

        public PropertiesSchema Schema
        {
            get { return this.schema; }
        }

        /// <summary>Marks the last added property as hidden (left out of setting lists).</summary>
        public PropertiesSchemaBuilder Hidden
        {
            get { return this.Metadata("hidden", "true"); }
        }

        public PropertiesSchemaBuilder Add<T>(string propertyId)
        {
            return this.Add<T>(propertyId, default(T));
        }

        public PropertiesSchemaBuilder Add<T>(string propertyId, T defaultValue)
        {
            ITypeHandler handler = this.schema.TypeHandlersRegistry.FindTypeHandler(typeof(T));
            return this.AddDescriptor(new PropertyDescriptor(propertyId, typeof(T), handler, defaultValue));
        }

        public PropertiesSchemaBuilder AddOfType<THandler>(string propertyId, object defaultValue)
            where THandler : ITypeHandler
        {
            ITypeHandler handler = this.schema.TypeHandlersRegistry.GetTypeHandlerOfType(typeof(THandler));
            return this.AddDescriptor(new PropertyDescriptor(propertyId, handler.NativeType, handler, defaultValue));
        }

        public PropertiesSchemaBuilder Description(string description)
        {
            return this.Metadata("description", description);
        }


        public void Finish()
        {
            this.current = null;
        }

        private PropertiesSchemaBuilder Metadata(string key, string value)
        {
            this.current[key] = value;
            return this;
        }

        private PropertiesSchemaBuilder AddDescriptor(PropertyDescriptor descriptor)
        {
            this.schema.AddProperty(descriptor);
            this.current = descriptor;
            return this;
        }
    }
}
