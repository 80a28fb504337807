/*
 * Starts relief contour generation from the active DEM source over a given area. Execute first
 * checks that a rendering ruleset with rules is loaded. It then fills a factory-made task with the
 * source, the bounding rectangle of Bounds, the elevation interval and the optional elevation
 * limits. Finally it hands the task to the context's asynchronous executor.
 */
using Brejc.Common.Commands;
using Brejc.DemLibrary;
using Maperitive.Processing;
using Maperitive.Processing.Tasks;
using Maperitive.Services;


namespace Maperitive.Commands
{
    [UserCommand(Alias = CommandAlias, Description = "generates relief contours")]
    public class GenerateReliefContoursCommand : UserCommandBase
    {
        public const string CommandAlias = "generate-contours";
        private readonly IDemSourcesRegistry demSourcesRegistry;
        private readonly ITaskFactory taskFactory;
        private readonly IRenderingRulesetsRegistry renderingRulesetsRegistry;
        /// <summary>
        /// Contour spacing defaults to 20 when the interval argument is omitted.
        /// </summary>
        private int elevationInterval = 20;

        public GenerateReliefContoursCommand(IDemSourcesRegistry demSourcesRegistry, ITaskFactory taskFactory, IRenderingRulesetsRegistry renderingRulesetsRegistry)
        {
            this.demSourcesRegistry = demSourcesRegistry;
            this.taskFactory = taskFactory;
            this.renderingRulesetsRegistry = renderingRulesetsRegistry;
        }

        [UserCommandArgument(Name = "bounds", Description = "boundaries")]
        public Brejc.Geometry.IGeometryBounds Bounds { get; set; }

        [UserCommandArgument(Name = "interval", Description = "elevation interval", Optional = true)]
        public int ElevationInterval { 
            get
            {
                return this.elevationInterval;
            }
            set
            {
                this.elevationInterval = value;
            }
        }

        [UserCommandArgument(Name = "max-ele", Description = "maximum elevation (inclusive) up to which Maperitive will look for contours.")]
        public int? MaxElevation { get; set; }

        [UserCommandArgument(Name = "min-ele", Description = "minimum elevation from which Maperitive will start looking for contours. Example: set to 1 if you don't want relief contours at elevation 0.")]
        public int? MinElevation { get; set; }

        public override void Execute(Brejc.Common.Tasks.ITaskExecutionContext context)
        {
            // The ruleset check runs before the task is created, so a missing ruleset stops the
            // command with no task started.
            AssertThereIsAnActiveRuleset();
            GenerateReliefContoursTask task = this.taskFactory.CreateGenerateReliefContoursTask();
            task.RasterSource = this.demSourcesRegistry.ActiveSource;
            // Bounds has to be set, and only its bounding rectangle is passed on to the task.
            task.Bounds = this.Bounds.BoundingRectangle.Bounds;
            task.ElevationInterval = this.elevationInterval;
            // Null limits are passed through unchanged.
            task.MinElevation = this.MinElevation;
            task.MaxElevation = this.MaxElevation;
            context.GetAsynchronousTaskExecutor().BeginTask(task);
        }

        private void AssertThereIsAnActiveRuleset()
        {
            // A null ruleset and a ruleset whose Rules is null both count as not loaded.
            if (this.renderingRulesetsRegistry.ActiveRuleset == null || this.renderingRulesetsRegistry.ActiveRuleset.Rules == null)
            {
                throw new CommandExecutionException("You have not loaded any rulesets.");
            }
        }
    }
}
