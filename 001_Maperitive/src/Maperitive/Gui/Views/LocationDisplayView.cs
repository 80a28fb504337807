using System;
using Deska.FluentWindows;
using Deska.Infrastructure;
using Deska.Texo;
using Maperitive.Gui.Services;


namespace Maperitive.Gui.Views
{
	/// <summary>
	/// View used for displaying information on screen.
	/// </summary>
	public class LocationDisplayView: ILocationDisplayView
	{
		/// <summary>
		/// Id of the panel that displays location info.
		/// </summary>
		public const string LocationIndicatorId = "Location";

		/// <summary>
		/// Has this object been disposed of?
		/// </summary>
		private bool disposed;

		private readonly ISyncContext syncContext;

		private ITexoStatusStripLabel locationLabel;


		/// <param name="desktop"></param>
		/// <param name="syncContext"></param>
		public LocationDisplayView(IMaperitiveDesktop desktop, ISyncContext syncContext)
		{
			this.syncContext = syncContext;
			// The status strip label is registered once, at construction, under
			// LocationIndicatorId.
			locationLabel = desktop.StatusStrip.AddLabel(LocationIndicatorId, true);
		}


		/// <summary>
		/// Displays location info on screen.
		/// </summary>
		/// <param name="locationText"></param>
		public void DisplayLocation(string locationText)
		{
			// Post queues the update on the UI context, so this may be called from any thread.
			syncContext.Post(() => locationLabel.Text = locationText);
		}


		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			// Only the first call changes state; later calls do nothing.
			if (!this.disposed)
			{
				this.disposed = true;
			}
		}
	}
}
