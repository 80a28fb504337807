/*
 * Castle facility that hands shared settings to components: each created ISettingsConsumer loads
 * from one IProperties object, and each destroyed one saves into that same object. The object is
 * loaded from ISettingsStorage when first needed and then kept, so a consumer created later reads
 * values written by consumers destroyed earlier.
 */
using System.Diagnostics.CodeAnalysis;
using Castle.Core;
using Castle.Core.Configuration;
using Castle.MicroKernel;
using log4net;
using Brejc.Common.Props;
using Maperitive.Services;

namespace Maperitive.Infrastructure
{
	public class MaperitiveSettingsFacility : IFacility
	{
		private static readonly ILog log = LogManager.GetLogger(typeof(MaperitiveSettingsFacility));

		private IKernel kernel;
		private IProperties settings;

		public void Init(IKernel kernel, IConfiguration facilityConfig)
		{
			this.kernel = kernel;
			kernel.ComponentCreated += ComponentCreated;
			kernel.ComponentDestroyed += ComponentDestroyed;
		}

		public void Terminate() { }

		/// <summary>
		/// Resolves the storage, loads the settings once and releases the storage. This facility
		/// only changes the in-memory properties and never writes them back to storage.
		/// </summary>
		private IProperties Settings
		{
			get
			{
				if (this.settings == null)
				{
					ISettingsStorage settingsStorage = this.kernel.Resolve<ISettingsStorage>();
					this.settings = settingsStorage.LoadSettings();
					this.kernel.ReleaseComponent(settingsStorage);
				}
				return this.settings;
			}
		}

		[SuppressMessage("Microsoft.Performance", "CA1800:DoNotCastUnnecessarily")]
		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		private void ComponentCreated(ComponentModel model, object instance)
		{
			// A CircularDependencyException is rethrown. Any other exception from LoadSettings is
			// swallowed, and the consumer keeps whatever state it had.
			if (instance is ISettingsConsumer)
			{
				try
				{
					((ISettingsConsumer)instance).LoadSettings(this.Settings);
				}
				catch (CircularDependencyException ex)
				{
					log.ErrorFormat("ComponentCreated", ex);
					throw;
				}
				catch
				{
				}
			}
		}

		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		[SuppressMessage("Microsoft.Performance", "CA1800:DoNotCastUnnecessarily")]
		private void ComponentDestroyed(ComponentModel model, object instance)
		{
			if (instance is ISettingsConsumer)
			{
				try
				{
					((ISettingsConsumer)instance).SaveSettings(this.Settings);
				}
				catch
				{
				}
			}
		}
	}
}
