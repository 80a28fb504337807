// Stand-in for the missing TreasureChest container: implements typed factory interfaces (CreateXxx / GetXxx<T> / Destroy).
using System;
using System.Collections.Generic;
using System.Reflection;
using Castle.DynamicProxy;

namespace TreasureChest
{
    internal class TypedFactoryInterceptor : IInterceptor
    {
        private readonly Chest chest;

        public TypedFactoryInterceptor(Chest chest)
        {
            this.chest = chest;
        }

        public void Intercept(IInvocation invocation)
        {
            MethodInfo method = invocation.Method;
            ParameterInfo[] parameters = method.GetParameters();
            if (method.ReturnType == typeof(void))
            {
                if (method.Name == "Destroy" && parameters.Length == 1)
                {
                    this.chest.Return(invocation.Arguments[0]);
                }

                return;
            }

            // the component: the generic argument, a Type argument (CreateTypeHandler(Type)), else the return type
            Type componentType = invocation.GenericArguments != null && invocation.GenericArguments.Length > 0
                ? invocation.GenericArguments[0]
                : method.ReturnType;
            Dictionary<string, object> args = new Dictionary<string, object>();
            for (int i = 0; i < parameters.Length; i++)
            {
                Type typeArg = invocation.Arguments[i] as Type;
                if (parameters[i].ParameterType == typeof(Type) && typeArg != null && componentType.IsAssignableFrom(typeArg))
                {
                    componentType = typeArg;
                }
                else
                {
                    args[parameters[i].Name] = invocation.Arguments[i];
                }
            }

            invocation.ReturnValue = this.chest.Resolve(componentType, args);
        }
    }
}
