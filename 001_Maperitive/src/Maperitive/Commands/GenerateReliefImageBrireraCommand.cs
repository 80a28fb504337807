using Brejc.Common;
using Brejc.Geometry;
using Brejc.Common.Tasks;
using Brejc.Common.Commands;
using Brejc.DemLibrary;
using Brejc.DemLibrary.Shading;
using Karta.MapControlling;
using Maperitive.Processing;
using Maperitive.Processing.Tasks;
using Maperitive.Services;

namespace Maperitive.Commands
{
	/// <summary>
	/// Command for rendering shaded relief.
	/// </summary>
	[UserCommand(Alias = CommandAlias, Description = "generates hillshading image for the current map view using Brirera's method", HelpLink = "GenerateReliefImageBrirera")]
	public class GenerateReliefImageBrireraCommand : GenerateReliefImageCommandBase
	{
		/// <summary>
		/// Alias under which the command is registered; the UserCommand attribute above refers to
		/// it.
		/// </summary>
		public const string CommandAlias = "generate-relief-brirera";
		
		/// <summary>
		/// Initializes a new instance of the <see cref="GenerateReliefImageBrireraCommand"/> class.
		/// </summary>
		/// <param name="mainMapContext">The main map context.</param>
		/// <param name="demSourcesRegistry">The DEM sources registry.</param>
		/// <param name="taskFactory">The task factory.</param>
		/// <param name="taskExecutorFactory">Task executor factory.</param>
		public GenerateReliefImageBrireraCommand(
			IMainMapContext mainMapContext,
			IDemSourcesRegistry demSourcesRegistry, 
			ITaskFactory taskFactory,
			ITaskSensitiveExecutorFactory taskExecutorFactory)
			: base (mainMapContext, demSourcesRegistry, taskFactory, taskExecutorFactory)
		{
		}

		/// <summary>
		/// Null means the argument was not given, and the task keeps its own default shading color.
		/// </summary>
		private GisColor? shadingColor;
		/// <summary>
		/// Gets or sets the color of the shading.
		/// </summary>
		/// <value>The color of the shading.</value>
		[UserCommandArgument(Name = "color", Description = "HTML color of the shading")]
		public GisColor? ShadingColor
		{
			get { return this.shadingColor; }
			set { this.shadingColor = value; }
		}

		private double? shadingIntensity;
		/// <summary>
		/// Gets or sets the shading intensity.
		/// </summary>
		/// <value>The intensity of the shading.</value>
		[UserCommandArgument(Name = "intensity", Description = "intensity of the shading")]
		public double? ShadingIntensity
		{
			get { return this.shadingIntensity; }
			set { this.shadingIntensity = value; }
		}

		private Angular? sunAltitude;
		/// <summary>
		/// Gets or sets the sun altitude.
		/// </summary>
		/// <value>The sun altitude.</value>
		[UserCommandArgument(Name = "sun-altitude", Description = "altitude of the sun in degreess above horizon")]
		public Angular? SunAltitude
		{
			get { return this.sunAltitude; }
			set { this.sunAltitude = value; }
		}

		private Angular? sunAzimuth;
		/// <summary>
		/// Gets or sets the sun azimuth, degrees to the east of north.
		/// </summary>
		/// <value>The sun azimuth.</value>
		[UserCommandArgument(Name = "sun-azimuth", Description = "azimuth of the sun in degrees to the east of north")]
		public Angular? SunAzimuth
		{
			get { return this.sunAzimuth; }
			set { this.sunAzimuth = value; }
		}

		/// <inheritdoc />
		protected override IReliefPixelShader GetReliefPixelShader()
		{
			// A new shader instance is created on every execution, so no state is shared between
			// runs.
			return new BrireraShadingMethod();
		}

		/// <inheritdoc />
		protected override void FillTaskSpecificParameters(GenerateReliefImageTask task)
		{
			// Each parameter is copied only when supplied. An unset argument leaves the value the
			// task's shading parameters already hold.
			if (this.shadingColor.HasValue)
			{
				// Only the RGB part of the color is passed to the task.
				task.ShadingParameters.ShadingColor = this.shadingColor.Value.Rgb;
			}

			if (this.shadingIntensity.HasValue)
			{
				task.ShadingParameters.ShadingIntensity = this.shadingIntensity.Value;
			}
			
			if (this.sunAltitude.HasValue)
			{
				// The Angular value reaches the task as a plain double through its explicit
				// conversion.
				task.ShadingParameters.SunAltitude = (double)this.sunAltitude.Value;
			}
			
			if (this.sunAzimuth.HasValue)
			{
				// Same as the altitude: an azimuth that is not given keeps the task's default.
				task.ShadingParameters.SunAzimuth = (double)this.sunAzimuth.Value;
			}		
		}
	}
}
