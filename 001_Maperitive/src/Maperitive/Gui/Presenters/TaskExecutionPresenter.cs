/*
 * Runs one ITask on a BackgroundWorker while a dialog shows its log, acting as both the task's
 * execution context and its executor. BeginTask stores the task, creates the worker and runs the
 * dialog. The view's Shown event then starts the worker. The worker registers this presenter as
 * its thread's context, executes the task and unregisters it. On completion, exactly one of
 * AfterAbortion, AfterSuccess or AfterFailure is called and a final log line is added. Cancelling
 * only sets ShouldAbort, which the task has to check itself.
 */
namespace Maperitive.Gui.Presenters
{
	using System;
	using System.ComponentModel;
	using System.Diagnostics.CodeAnalysis;
	using System.Globalization;
	using System.Threading;
	using Brejc.Common.Tasks;
	using Deska.Mvp;
	using Maperitive.Gui.Views;
	using Maperitive.Processing;

	/// <summary>
	/// Presenter for the task execution dialog.
	/// </summary>
	[SuppressMessage("Microsoft.Design", "CA1063:ImplementIDisposableCorrectly")]
	public class TaskExecutionPresenter : DialogPresenterBase<ITaskExecutionDialog>, ITaskExecutionContext, ITaskExecutor, IDisposable
	{
		private ITask task;
		private readonly IDispatchingTaskExecutionContext dispatchingTaskExecutionContext;
		/// <summary>
		/// Activity messages ranked below this level are dropped by ReportActivity. It defaults to
		/// Normal.
		/// </summary>
		private TaskReportVerbosityLevel minVerbosity = TaskReportVerbosityLevel.Normal;
		private BackgroundWorker worker;

		/// <summary>
		/// Constructs the task execution dialog presenter.
		/// </summary>
		/// <param name="view">The presenter's view.</param>
		/// <param name="dispatchingTaskExecutionContext">The task execution context service.</param>
		public TaskExecutionPresenter(ITaskExecutionDialog view, IDispatchingTaskExecutionContext dispatchingTaskExecutionContext)
			: base(view)
		{
			this.dispatchingTaskExecutionContext = dispatchingTaskExecutionContext;
			view.CancelButtonClicked += this.OnCancelButtonClicked;
			view.Shown += this.OnShown;
		}

		#region Properties

		public TaskReportVerbosityLevel MinVerbosity
		{
			get { return this.minVerbosity; }
			set { this.minVerbosity = value; }
		}

		#endregion

		#region ITaskExecutionContext implementation

		/// <summary>
		/// Call depth is always 0 and the setter ignores its value. IncreaseCallDepth and
		/// DecreaseCallDepth do nothing either.
		/// </summary>
		public int CallDepth
		{
			get { return 0; }
			set { }
		}

		public bool IsInteractive
		{
			get { return true; }
		}

		public bool ShouldAbort { get; set; }

		public bool SilentMode { get; set; }

		public bool ForceSynchronousExecution { get; set; }

		protected override void DisposeOfManagedResources()
		{
			base.DisposeOfManagedResources();
			// The worker exists only after BeginTask has run, so the null check covers a presenter
			// that never ran a task.
			if (this.worker != null)
			{
				this.worker.Dispose();
				this.worker = null;
			}
		}

		#endregion

		#region ITaskExecutor implementation

		public void BeginTask(ITask task)
		{
			this.task = task;
			this.View.SetTitle(task.Title);
			// The worker is created here but not started. OnShown starts it, so the task begins
			// only once the dialog raises Shown.
			this.worker = new BackgroundWorker();
			this.worker.DoWork += this.WorkerDoWork;
			this.worker.RunWorkerCompleted += this.WorkerRunWorkerCompleted;
			this.worker.WorkerSupportsCancellation = true;

			this.Run();
		}

		public void TellTaskToStop()
		{
			this.HandleTaskWasCanceled();
		}

		/// <summary>
		/// Both factory methods return this presenter, so every context they hand out shares the
		/// same abort flag and log.
		/// </summary>
		public ITaskExecutionContext CreateParallelTaskExecutionContext()
		{
			return this;
		}

		public ITaskExecutor GetAsynchronousTaskExecutor()
		{
			return this;
		}

		public ITaskExecutor GetAsynchronousTaskExecutor(bool inInteractiveMode)
		{
			if (!inInteractiveMode)
			{
				// Only interactive execution is supported. Asking for a non-interactive executor
				// throws.
				throw new InvalidOperationException("Headless mode is only supported");
			}

			return this;
		}

		public void ReportActivity(TaskReportVerbosityLevel verbosity, string activityMessage)
		{
			// Levels are compared by enum order. With the default of Normal, any level ranked
			// below Normal is discarded.
			if (verbosity < this.minVerbosity)
			{
				return;
			}

			View.AddLogEntry(verbosity, activityMessage);
		}

		public void ReportProgress(int progress)
		{
		}

		#endregion

		public override string Run()
		{
			// The abort flag is reset on every run so that a cancel from an earlier task does not
			// abort the new one.
			this.ShouldAbort = false;
			View.ClearLog();
			View.ToggleCancelButtonEnabled(true);
			View.ToggleOkButtonEnabled(false);
			return base.Run();
		}

		public bool Wait(TimeSpan duration)
		{
			// The sleep always lasts the full duration, even if cancel is clicked meanwhile. The
			// abort flag is returned afterwards so the caller can stop once the pause ends.
			Thread.Sleep(duration);
			return this.ShouldAbort;
		}

		public void IncreaseCallDepth()
		{
		}

		public void DecreaseCallDepth()
		{
		}

		protected override string DialogId
		{
			get { return "TaskExecutionPresenter"; }
		}

		private void OnCancelButtonClicked(object sender, EventArgs e)
		{
			this.HandleTaskWasCanceled();
		}

		private void HandleTaskWasCanceled()
		{
			this.ShouldAbort = true;
			this.View.ToggleCancelButtonEnabled(false);
		}

		private void OnShown(object sender, EventArgs e)
		{
			if (this.worker != null)
			{
				this.worker.RunWorkerAsync();
			}
		}

		private void WorkerDoWork(object sender, DoWorkEventArgs e)
		{
			// The finally block removes the thread's context even when the task throws.
			// BackgroundWorker then passes the exception to the completion handler as e.Error.
			this.dispatchingTaskExecutionContext.RegisterContextForThisThread(this);
			try
			{
				this.task.ExecuteTask(this);
			}
			finally
			{
				this.dispatchingTaskExecutionContext.RemoveContextForThisThread();
			}
		}

		private void WorkerRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			// Abort is checked first, so a task that was cancelled and also threw is treated as
			// aborted. WorkerDoWork never sets e.Cancel, so here it is ShouldAbort that decides
			// this branch.
			if (e.Cancelled || this.ShouldAbort)
			{
				this.task.AfterAbortion(this);
				View.AddLogEntry(TaskReportVerbosityLevel.Error, "ABORTED");
			}
			else if (e.Error == null)
			{
				this.task.AfterSuccess(this, false);
				View.AddLogEntry(TaskReportVerbosityLevel.Normal, "FINISHED");
			}
			else
			{
				this.task.AfterFailure(this);
				string message = string.Format(CultureInfo.InvariantCulture, "ERROR: {0}", e.Error.Message);
				View.AddLogEntry(TaskReportVerbosityLevel.Failure, message);
			}

			// Whatever the outcome, the dialog ends with Cancel disabled and OK enabled.
			View.ToggleCancelButtonEnabled(false);
			View.ToggleOkButtonEnabled(true);
		}
	}
}
