/*
 * Shows the application's reported memory use in a status strip label and refreshes it every five
 * seconds with a WinForms timer. The constructor adds the label, runs one tick by hand so the
 * label has text before the first interval elapses, then starts the timer. Dispose stops and
 * releases the timer. Each tick formats the byte count with the invariant culture and posts the
 * label change through the sync context.
 */
using Deska.Infrastructure;
using Deska.Mvp;
using Deska.Texo;
using Maperitive.Gui.Presenters;
using Maperitive.Gui.Services;
using System;
using System.Diagnostics.CodeAnalysis;
using Brejc.Common;
using Brejc.Common.Tasks;
using Brejc.Common.FileSystem;
using System.Globalization;

namespace Maperitive.Gui.Views
{
	public class ApplicationStatusView : IApplicationStatusView
	{
		private bool disposed;
		private ITexoStatusStripLabel memoryConsumptionLabel;
		private System.Windows.Forms.Timer tickTimer;
		private readonly ISyncContext syncContext;
        private readonly IApplicationInfo applicationInfo;

		public ApplicationStatusView(IMaperitiveDesktop desktop, ISyncContext syncContext, IApplicationInfo applicationInfo)
		{
			this.syncContext = syncContext;
            this.applicationInfo = applicationInfo;
			this.memoryConsumptionLabel = desktop.StatusStrip.AddLabel("MemoryConsumption", false);
			tickTimer = new System.Windows.Forms.Timer();
			tickTimer.Interval = 5000;
			tickTimer.Tick += TimerTick;
			TimerTick(tickTimer, EventArgs.Empty);
			tickTimer.Enabled = true;
			tickTimer.Start();
		}

		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			if (!disposed)
			{
				if (disposing && tickTimer != null)
				{
					tickTimer.Stop();
					tickTimer.Dispose();
				}

				disposed = true;
			}
		}

		private void TimerTick(object sender, EventArgs e)
		{
			string memoryString = string.Format(CultureInfo.InvariantCulture, "RAM: {0}", FormattingUtils.FormatByteSizeToString(applicationInfo.MemoryUsed, CultureInfo.InvariantCulture));
			// The label text is set through the sync context rather than directly, so the change
			// runs wherever that context dispatches its work.
			syncContext.Post(() =>
			{
				this.memoryConsumptionLabel.Text = memoryString;
			});
		}
	}

}
