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
	[UserCommand(Alias = CommandAlias, Description = "generates hillshading image for the current map view using slope shading")]
	public class GenerateReliefImageSlopeShadingCommand : GenerateReliefImageCommandBase
	{
		/// <summary>
		/// Alias under which the command is registered; the UserCommand attribute above refers to
		/// it.
		/// </summary>
		public const string CommandAlias = "generate-relief-slopeshading";
		
		/// <summary>
		/// Initializes a new instance of the <see cref="GenerateReliefImageSlopeShadingCommand"/> class.
		/// </summary>
		/// <param name="mainMapContext">The main map context.</param>
		/// <param name="demSourcesRegistry">The DEM sources registry.</param>
		/// <param name="taskFactory">The task factory.</param>
		/// <param name="taskExecutorFactory">Task executor factory.</param>
		public GenerateReliefImageSlopeShadingCommand(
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

		/// <inheritdoc />
		protected override IReliefPixelShader GetReliefPixelShader()
		{
			// Slope shading takes no sun position, so only color and intensity are exposed.
			return new SlopeShadingMethod();
		}

		/// <inheritdoc />
		protected override void FillTaskSpecificParameters(GenerateReliefImageTask task)
		{
			// Each parameter is copied only when supplied. An unset argument leaves the task's
			// default in place.
			if (this.shadingColor.HasValue)
			{
				// Only the RGB part of the color is passed to the task.
				task.ShadingParameters.ShadingColor = this.shadingColor.Value.Rgb;
			}

			if (this.shadingIntensity.HasValue)
			{
				task.ShadingParameters.ShadingIntensity = this.shadingIntensity.Value;
			} 
		}
	}
}
