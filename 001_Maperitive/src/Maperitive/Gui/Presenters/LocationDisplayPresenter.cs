/*
 * Shows the main map's current projection parameters as one line of text and keeps that line up to
 * date. The presenter listens for the map switching to a different projection. It also listens for
 * parameter changes on the projection object it is currently attached to. Either event rebuilds
 * the text from the projection's parameters.
 */
namespace Maperitive.Gui.Presenters
{
	using System;
	using System.Globalization;
	using Brejc.Common;
	using Karta.MapControlling;
	using Brejc.MapProjections;
	using Deska.Mvp;
	using Maperitive.Gui.Views;

	/// <summary>
	/// Presenter for the location display panel.
	/// </summary>
	public class LocationDisplayPresenter : ScreenPresenterBase<ILocationDisplayView>
	{
		private readonly IMainMapContext mainMapContext;
		private IMapProjectionSystem currentMapProjection;

		/// <summary>
		/// Constructs a new presenter.
		/// </summary>
		/// <param name="view">The presenter's view.</param>
		/// <param name="mainMapContext">The main map context.</param>
		public LocationDisplayPresenter(ILocationDisplayView view, IMainMapContext mainMapContext)
			: base(view)
		{
			this.mainMapContext = mainMapContext;

			// The constructor calls the handler once itself, so the projection subscription and
			// the first display text exist before any event fires.
			mainMapContext.MainMap.MapProjectionChanged += this.OnMapProjectionChanged;

			this.OnMapProjectionChanged(null, EventArgs.Empty);
		}

		private void OnMapProjectionChanged(object sender, EventArgs e)
		{
			// Detaching from the previous projection stops a replaced projection object from
			// triggering refreshes. The null check covers the first call, from the constructor.
			if (this.currentMapProjection != null)
			{
				this.currentMapProjection.MapProjectionParametersChanged -= this.OnMapProjectionParametersChanged;
			}

			this.currentMapProjection = this.mainMapContext.MainMap.MapProjection;
			this.currentMapProjection.MapProjectionParametersChanged += this.OnMapProjectionParametersChanged;
			this.OnMapProjectionParametersChanged(null, EventArgs.Empty);
		}

		private void OnMapProjectionParametersChanged(object sender, EventArgs e)
		{
			IMapProjectionSystem projection = this.mainMapContext.MainMap.MapProjection;
			// The parameters are fetched for the projection's own observer. Each one is formatted
			// as its abbreviation and display value, and the results are joined with " | ".
			var parameters = projection.FetchProjectionParameters(projection.Observer);
			string displayText = parameters.Concat(
				p => string.Format(CultureInfo.InvariantCulture, "{0} {1}", p.ParameterAbbreviation, p.DisplayValueAsString), " | ");
			this.View.DisplayLocation(displayText);
		}
	}
}
