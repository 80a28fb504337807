using System;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using Castle.MicroKernel;
using Castle.MicroKernel.Facilities.TypedFactory;

namespace Maperitive.Infrastructure
{
	public class MyTypedFactoryComponentSelector : ITypedFactoryComponentSelector
	{
		[SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")]
		private readonly ITypedFactoryComponentSelector defaultSelector;

		public MyTypedFactoryComponentSelector(ITypedFactoryComponentSelector defaultSelector)
		{
			this.defaultSelector = defaultSelector;
		}

		public TypedFactoryComponent SelectComponent(MethodInfo method, Type type, object[] arguments)
		{
			throw new NotImplementedException();
		}
	}
}
