// Stand-in for the missing Brejc.Common library: type handlers turn property values to text and back.
using System;
using System.Collections.Generic;
using System.Globalization;
using Brejc.Common.Misc;
using Brejc.Common.Parsing;
using Brejc.Common.Props.PropertyTypes;

namespace Brejc.Common.Props
{
    public interface ITypeHandler
    {
        /// <summary>The type of the values this handler handles.</summary>
        Type NativeType { get; }

        string TypeHumanName { get; }

        string ValueToString(object value);

        /// <summary>Parses the text; bad text is reported to the context (or throws <see cref="FormatException"/>).</summary>
        object ParseValue(string propertyId, string text, ParsingContext context);
    }

    /// <summary>A property value type without a type handler: it describes, writes and reads itself.</summary>
    public interface ISelfDescribingType
    {
        string TypeHumanName { get; }

        string SerializeToString();

        void Parse(string text, ParsingContext context);
    }

    public interface ITypeHandlersRegistry
    {
        void RegisterTypeHandler(ITypeHandler handler);

        /// <summary>The handler for the type; null when there is none (self-describing types).</summary>
        ITypeHandler FindTypeHandler(Type type);

        ITypeHandler GetTypeHandlerOfType(Type handlerType);
    }

    public interface ITypeHandlersFactory : IFactory
    {
        ITypeHandler CreateTypeHandler(Type handlerType);
    }

    /// <summary>Knows the built-in handlers from the start; plain convertible types and enums get a generic handler.</summary>
    public class TypeHandlersRegistry : ITypeHandlersRegistry
    {
        private readonly Dictionary<Type, ITypeHandler> handlersByNativeType = new Dictionary<Type, ITypeHandler>();
        private readonly Dictionary<Type, ITypeHandler> handlersByOwnType = new Dictionary<Type, ITypeHandler>();

        public TypeHandlersRegistry()
        {
            this.RegisterTypeHandler(new BoolTypeHandler());
            this.RegisterTypeHandler(new StringListTypeHandler());
        }

        public void RegisterTypeHandler(ITypeHandler handler)
        {
            lock (this.handlersByNativeType)
            {
                this.handlersByNativeType[handler.NativeType] = handler;
                this.handlersByOwnType[handler.GetType()] = handler;
            }
        }

        public ITypeHandler FindTypeHandler(Type type)
        {
            lock (this.handlersByNativeType)
            {
                ITypeHandler handler;
                if (this.handlersByNativeType.TryGetValue(type, out handler))
                {
                    return handler;
                }

                foreach (ITypeHandler candidate in this.handlersByNativeType.Values)
                {
                    if (candidate.NativeType.IsAssignableFrom(type) && candidate.NativeType != typeof(object))
                    {
                        return candidate;
                    }
                }

                if (typeof(ISelfDescribingType).IsAssignableFrom(type))
                {
                    return null;
                }

                if (type.IsEnum || typeof(IConvertible).IsAssignableFrom(type))
                {
                    handler = new ConvertibleTypeHandler(type);
                    this.handlersByNativeType[type] = handler;
                    return handler;
                }

                return null;
            }
        }

        public ITypeHandler GetTypeHandlerOfType(Type handlerType)
        {
            lock (this.handlersByNativeType)
            {
                ITypeHandler handler;
                if (!this.handlersByOwnType.TryGetValue(handlerType, out handler))
                {
                    handler = (ITypeHandler)Activator.CreateInstance(handlerType);
                    this.handlersByOwnType[handlerType] = handler;
                }

                return handler;
            }
        }
    }

    /// <summary>Strings, numbers, dates and enums, written in the invariant culture.</summary>
    internal class ConvertibleTypeHandler : ITypeHandler
    {
        private readonly Type nativeType;

        public ConvertibleTypeHandler(Type nativeType)
        {
            this.nativeType = nativeType;
        }

        public Type NativeType
        {
            get { return this.nativeType; }
        }

        public string TypeHumanName
        {
            get { return this.nativeType.Name.ToLowerInvariant(); }
        }

        public string ValueToString(object value)
        {
            if (value is DateTime)
            {
                return ((DateTime)value).ToString("o", CultureInfo.InvariantCulture);
            }

            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        public object ParseValue(string propertyId, string text, ParsingContext context)
        {
            if (this.nativeType.IsEnum)
            {
                return Enum.Parse(this.nativeType, text, true);
            }

            if (this.nativeType == typeof(DateTime))
            {
                return DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
            }

            return Convert.ChangeType(text, this.nativeType, CultureInfo.InvariantCulture);
        }
    }
}
