/*
 * Castle facility that connects the container to one IClavis store. On Init it registers the given
 * store as the IClavis component. It also hooks kernel events, so that each created
 * IClavisConsumer loads its data from the store and each destroyed one saves its data back into
 * it.
 */
using System.Diagnostics.CodeAnalysis;
using Castle.Core;
using Castle.MicroKernel;
using Castle.MicroKernel.Facilities;
using Castle.MicroKernel.Registration;
using log4net;
using Maperitive.Commands;
using Maperitive.Services;

namespace Maperitive.Infrastructure
{
	public class ClavisFacility : AbstractFacility
	{
		private static readonly ILog log = LogManager.GetLogger(typeof(ClavisFacility));

		private IClavis clavis;

		public ClavisFacility(IClavis clavis)
		{
			this.clavis = clavis;
		}

		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		[SuppressMessage("Microsoft.Performance", "CA1800:DoNotCastUnnecessarily")]
		private void ComponentCreated(ComponentModel model, object instance)
		{
			// Only CircularDependencyException is caught, logged and rethrown here. Any other
			// exception from LoadData reaches the resolving caller without being logged.
			if (instance is IClavisConsumer)
			{
				try
				{
					((IClavisConsumer)instance).LoadData(this.clavis);
				}
				catch (CircularDependencyException ex)
				{
					log.Error("ComponentCreated", ex);
					throw;
				}
			}
		}

		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		[SuppressMessage("Microsoft.Performance", "CA1800:DoNotCastUnnecessarily")]
		private void ComponentDestroyed(ComponentModel model, object instance)
		{
			if (instance is IClavisConsumer)
			{
				// Every exception from SaveData is swallowed, so a failing consumer does not
				// interrupt component teardown.
				try
				{
					((IClavisConsumer)instance).SaveData(clavis);
				}
				catch
				{
				}
			}
		}

		protected override void Init()
		{
			this.Kernel.Register(Component.For<IClavis>().Instance(this.clavis));
			this.Kernel.ComponentCreated += new ComponentInstanceDelegate(this.ComponentCreated);
			this.Kernel.ComponentDestroyed += new ComponentInstanceDelegate(this.ComponentDestroyed);
		}
	}
}
