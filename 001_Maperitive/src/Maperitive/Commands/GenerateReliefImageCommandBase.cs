using System.Diagnostics.CodeAnalysis;
using Brejc.Common;
using Brejc.Common.Commands;
using Brejc.Common.Tasks;
using Brejc.DemLibrary;
using Brejc.DemLibrary.Shading;
using Brejc.Geometry;
using Karta;
using Karta.MapControlling;
using Maperitive.Processing;
using Maperitive.Processing.Tasks;
using Maperitive.Services;

namespace Maperitive.Commands
{
	/// <summary>
	/// Basic algorithm for rendering of the shaded relief. 
	/// Uses subsampling of the original DEM data.
	/// </summary>
    public abstract class GenerateReliefImageCommandBase : UserCommandBase
    {
        private readonly IMainMapContext mainMapContext;
        private readonly IDemSourcesRegistry demSourcesRegistry;
        private readonly ITaskFactory taskFactory;
        private readonly ITaskSensitiveExecutorFactory taskExecutorFactory;

        /// <summary>
        /// Gets the relief pixel shader.
        /// </summary>
        /// <returns>The relief pixel shader.</returns>
        [SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate")]
        protected abstract IReliefPixelShader GetReliefPixelShader();

        /// <summary>
        /// Fills the task specific parameters.
        /// </summary>
        /// <param name="task">The task.</param>
        protected abstract void FillTaskSpecificParameters(GenerateReliefImageTask task);

        /// <summary>
        /// Initializes a new instance of the <see cref="GenerateReliefImageCommandBase"/> class.
        /// </summary>
        /// <param name="mainMapContext">The main map context.</param>
        /// <param name="demSourcesRegistry">The DEM sources registry.</param>
        /// <param name="taskFactory">The task factory.</param>
        /// <param name="taskExecutorFactory">Task executor factory.</param>
        protected GenerateReliefImageCommandBase(
            IMainMapContext mainMapContext,
            IDemSourcesRegistry demSourcesRegistry, 
            ITaskFactory taskFactory,
            ITaskSensitiveExecutorFactory taskExecutorFactory)
        {
            this.mainMapContext = mainMapContext;
            this.demSourcesRegistry = demSourcesRegistry;
            this.taskFactory = taskFactory;
            this.taskExecutorFactory = taskExecutorFactory;
        }

        /// <summary>
        /// Gets or sets the bounds.
        /// </summary>
        /// <value>The bounds.</value>
        [UserCommandArgument]
        public IGeometryBounds Bounds { get; set; }

        /// <summary>
        /// Gets or sets the data sampling rate.
        /// </summary>
        /// <value>The sample rate.</value>
        [UserCommandArgument(Name = "sample-rate", Description = "The sample rate to use when fetching original DEM data. Use larger than default 1 if the map area is very big.")]
        public double? SampleRate { get; set; }

        /// <inheritdoc />
        public override void Execute(ITaskExecutionContext context)
        {
            // The shader is obtained first because the task factory needs it to build the task.
            IReliefPixelShader reliefPixelShader = this.GetReliefPixelShader();
            
			GenerateReliefImageTask task = this.TaskFactory.CreateGenerateReliefImageTask(reliefPixelShader);
            // Only the bounding rectangle is used, so any bounds shape is reduced to its
            // rectangular extent.
            task.Bounds = this.Bounds.BoundingRectangle.Bounds;
            // The task reads from whichever DEM source is active when the command executes.
            task.RasterSource = demSourcesRegistry.ActiveSource;
            // When no sample rate is given, the task keeps its own default.
            if (this.SampleRate.HasValue)
            {
                // Values below 1 are rejected before anything starts; 1 is the smallest allowed
                // rate.
                if (this.SampleRate < 1.0)
                {
                    throw new CommandParsingException("The sample rate value must be a real value greater or equal than 1.");
                }

                task.SampleRate = this.SampleRate.Value;
            }
            // Subclass parameters are filled after the common ones and before the task starts, so
            // they still reach the task.
            this.FillTaskSpecificParameters(task);
            // The task runs asynchronously, so Execute returns before the image is finished.
            context.GetAsynchronousTaskExecutor().BeginTask(task);
        }

        /// <summary>
        /// Gets the map.
        /// </summary>
        /// <value>The map.</value>
        protected IMap Map
        {
            get { return this.mainMapContext.MainMap; }
        }

        /// <summary>
        /// Gets the task factory.
        /// </summary>
        /// <value>The task factory.</value>
        protected ITaskFactory TaskFactory
        {
            get { return this.taskFactory; }
        }

        /// <summary>
        /// Gets the task executor factory.
        /// </summary>
        /// <value>Task executor factory.</value>
        protected ITaskSensitiveExecutorFactory TaskExecutorFactory
        {
            get { return this.taskExecutorFactory; }
        }
    }
}
