/*
 * Hooks application startup and shutdown into the task scheduling system. On Start it builds an
 * update-check task from the factory, registers it with the scheduler under an
 * AfterAppStartSchedule, and then sets the shared scheduling context phase to Started. Stop only
 * sets the phase to Stopping.
 */
using System.Diagnostics.CodeAnalysis;
using Castle.Core;
using Castle.Windsor;
using Maperitive.Processing;
using Maperitive.Processing.Tasks;

namespace Maperitive
{
	public class AppMainModule : ISettingsConsumer, IStartable
	{
		private readonly ITaskScheduler taskScheduler;
		private readonly ITaskSchedulingContext taskSchedulingContext;
		private readonly ITaskFactory taskFactory;

		public AppMainModule(ITaskScheduler taskScheduler, ITaskSchedulingContext taskSchedulingContext, ITaskFactory taskFactory)
		{
			this.taskScheduler = taskScheduler;
			this.taskSchedulingContext = taskSchedulingContext;
			this.taskFactory = taskFactory;
		}

		#region IStartable Members

		public void Start()
		{
			// app start update check
			CheckForUpdatesTask checkForUpdateTask = taskFactory.CreateCheckForUpdatesTask();
			taskScheduler.RegisterTask(checkForUpdateTask, new AfterAppStartSchedule());
			taskSchedulingContext.Phase = "Started";
		}

		public void Stop()
		{
			taskSchedulingContext.Phase = "Stopping";
		}

		#endregion

		#region ISettingsConsumer Members

		/// <summary>
		/// Both settings hooks are empty, so this module reads and writes no settings.
		/// </summary>
		public void LoadSettings(Brejc.Common.Props.IProperties settings)
		{
		}

		public void SaveSettings(Brejc.Common.Props.IProperties settings)
		{
		}

		#endregion
	}
}
