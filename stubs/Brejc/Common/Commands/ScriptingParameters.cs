// Stand-in for the missing Brejc.Common library: finds the scripting parameter that supplies an argument the user left out.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TreasureChest;

namespace Brejc.Common.Commands
{
    public interface IScriptingParametersRegistry
    {
        /// <summary>
        /// Gets a value of <paramref name="valueType"/> from the scripting parameter of <paramref name="parameterType"/>,
        /// or (when that is null) from the registered scripting parameter that holds values of that type.
        /// </summary>
        bool TryFetchValue(Type parameterType, Type valueType, out object value);
    }

    /// <summary>
    /// Scripting parameters are the chest's "...ScriptingParameter" classes. A parameter gives its value through a property
    /// of the value type (always), a Fetch...() method of that type (always) or FetchValue() (when IsExplicitlySet).
    /// </summary>
    public class ScriptingParametersRegistry : IScriptingParametersRegistry
    {
        private readonly IChestMaster chest;
        private readonly Dictionary<Type, Type> parameterTypesByValueType = new Dictionary<Type, Type>();

        public ScriptingParametersRegistry(IChestMaster chest)
        {
            this.chest = chest;
        }

        public bool TryFetchValue(Type parameterType, Type valueType, out object value)
        {
            value = null;
            valueType = Nullable.GetUnderlyingType(valueType) ?? valueType;
            parameterType = parameterType ?? this.FindParameterType(valueType);
            if (parameterType == null)
            {
                return false;
            }

            object parameter = this.chest.Fetch(parameterType).Instance;
            Type type = parameter.GetType();
            PropertyInfo property = type.GetProperties().FirstOrDefault(p => p.PropertyType == valueType && p.GetIndexParameters().Length == 0);
            if (property != null)
            {
                value = property.GetValue(parameter, null);
                return value != null;
            }

            MethodInfo fetch = FindFetchMethod(type, valueType);
            if (fetch == null)
            {
                PropertyInfo isSet = type.GetProperty("IsExplicitlySet");
                fetch = type.GetMethod("FetchValue", Type.EmptyTypes);
                if (fetch == null || (isSet != null && !(bool)isSet.GetValue(parameter, null)))
                {
                    return false;
                }
            }

            value = fetch.Invoke(parameter, null);
            return value != null;
        }

        private static MethodInfo FindFetchMethod(Type type, Type valueType)
        {
            return type.GetMethods(BindingFlags.Public | BindingFlags.Instance).FirstOrDefault(
                m => m.Name.StartsWith("Fetch", StringComparison.Ordinal) && m.Name != "FetchValue"
                    && m.GetParameters().Length == 0 && m.ReturnType == valueType);
        }

        private Type FindParameterType(Type valueType)
        {
            if (valueType.IsPrimitive || valueType.IsEnum || valueType == typeof(string) || valueType == typeof(decimal))
            {
                return null;
            }

            lock (this.parameterTypesByValueType)
            {
                Type parameterType;
                if (!this.parameterTypesByValueType.TryGetValue(valueType, out parameterType))
                {
                    parameterType = this.chest.ReflectionExplorer.FindImplementationsOfTypes(typeof(object)).FirstOrDefault(
                        t => t.Name.EndsWith("ScriptingParameter", StringComparison.Ordinal)
                            && this.chest.ServicesRegistry.EnumerateRegistrationsForService(t).Any()
                            && HoldsValuesOf(t, valueType));
                    this.parameterTypesByValueType[valueType] = parameterType;
                }

                return parameterType;
            }
        }

        private static bool HoldsValuesOf(Type parameterType, Type valueType)
        {
            if (parameterType.GetProperties().Any(p => p.PropertyType == valueType) || FindFetchMethod(parameterType, valueType) != null)
            {
                return true;
            }

            MethodInfo fetchValue = parameterType.GetMethod("FetchValue", Type.EmptyTypes);
            return fetchValue != null && fetchValue.ReturnType == valueType;
        }
    }
}
