/*
 * Implements Castle's typed-factory selector contract. Given a factory method, its return type and
 * the call arguments, SelectComponent returns a function that takes the kernel and a release
 * policy and yields the component. A default selector is supplied at construction.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using Castle.MicroKernel;
using Castle.Facilities.TypedFactory;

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

		public Func<IKernelInternal, IReleasePolicy, object> SelectComponent(MethodInfo method, Type type, object[] arguments)
		{
			throw new NotImplementedException();
		}
	}
}
