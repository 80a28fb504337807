/*
 * Implements the set-paper command. It validates the paper arguments, builds a Paper and saves it
 * under the "print.paper" user setting, which is where set-print-bounds-paper reads it. The paper
 * size comes either from a named type in the paper sizes registry or from a custom width and
 * height, never both, and A4 is used when neither is given. Printing bounds that were explicitly
 * set are switched to the new paper too. ValidateArgs must run before ConstructPaper, because
 * ConstructPaper relies on a known type name or on both dimensions being present.
 */
using Brejc.Cartography.Printing;
using Brejc.Common.Commands;
using Brejc.Common.Props;
using Brejc.Common.Tasks;
using Brejc.Geometry;
using Karta.Scripting.Parameters;

namespace Maperitive.Commands
{
	[UserCommand(Alias = SetPaperCommand.CommandAlias, Description = "sets the paper to use for printing bounds")]
	public class SetPaperCommand : UserCommandBase
	{
		public const string CommandAlias = "set-paper";

		private PrintingBoundsScriptingParameter boundsScriptingParameter;
		private readonly PaperSizesRegistry paperSizesRegistry;
		private readonly IUserSettings userSettings;
		private PaperOrientation orientation;
		private string paperType;

		public SetPaperCommand(PrintingBoundsScriptingParameter boundsScriptingParameter, PaperSizesRegistry paperSizesRegistry, IUserSettings userSettings)
		{
			this.boundsScriptingParameter = boundsScriptingParameter;
			this.paperSizesRegistry = paperSizesRegistry;
			this.userSettings = userSettings;
		}

		[UserCommandArgument(Name = "orientation", Description = "paper orientation (landscape / portrait), default is landscape", Optional = true)]
		public PaperOrientation Orientation
		{
			get { return this.orientation; }
			set { this.orientation = value; }
		}

		[UserCommandArgument(Name = "type", Description = "paper type (A4, A0, ...)", Optional = true)]
		public string PaperType
		{
			get { return this.paperType; }
			set { this.paperType = value; }
		}

		[UserCommandArgument(Name = "width", Description = "paper width (in mm)")]
		public float? Width { get; set; }

		[UserCommandArgument(Name = "height", Description = "paper height (in mm)")]
		public float? Height { get; set; }

		[UserCommandArgument(Name = "margins", Description = "paper margins (left,top,right,bottom) (in mm)", Optional = true)]
		public Bounds2 Margins { get; set; }

		public override void Execute(ITaskExecutionContext context)
		{
			ValidateArgs();
			Paper paper = ConstructPaper();

			this.userSettings.SetValue("print.paper", paper);

			// Printing bounds that were never explicitly set are left alone; only the user setting
			// changes.
			if (this.boundsScriptingParameter.IsExplicitlySet)
			{
				this.boundsScriptingParameter.FetchPrintingBounds().ChangePaper(paper);
			}

			context.Write("The new paper format was set.");
		}

		private void ValidateArgs()
		{
			if (this.paperType != null)
			{
				// A named type together with any custom dimension is rejected, even if only one
				// dimension is given.
				if (this.Width.HasValue || this.Height.HasValue)
				{
					throw new CommandParsingException("You cannot specify both the paper type and a custom paper size.");
				}

				if (!this.paperSizesRegistry.HasType(this.paperType))
				{
					throw new CommandParsingException("Unknown paper type '{0}'.", this.paperType);
				}
			}
			else
			{
				// With no type and no size, the field is set to A4, so ConstructPaper later takes
				// the registry branch.
				if (!this.Width.HasValue && !this.Height.HasValue)
				{
					this.paperType = "A4";
				}
				else
				{
					// The XOR catches exactly one dimension being given, for example a width of
					// 210 with no height.
					if (this.Width.HasValue ^ this.Height.HasValue)
					{
						throw new CommandParsingException("When specifying a custom paper size, you must specify both the width and the height of the paper.");
					}
					// Reached only when both values exist, so Value cannot throw here; zero or
					// negative sizes such as 0 x 297 are rejected.
					if (this.Width.Value <= 0 || this.Height.Value <= 0)
					{
						throw new CommandParsingException("Paper width and height have to be larger than 0.");
					}
				}
			}

			if (this.Margins != null)
			{
				// Every side is checked on its own, and any negative side fails the command. A
				// zero margin is allowed.
				if (this.Margins.MinX < 0 || this.Margins.MinY < 0 || this.Margins.MaxX < 0 || this.Margins.MaxY < 0)
				{
					throw new CommandParsingException("Paper margin values cannot be less than 0.");
				}
			}
		}

		private Paper ConstructPaper()
		{
			Paper paper = new Paper();

			paper.Orientation = this.orientation;
			
			// After validation, a width is present only when the height is present too, so
			// Height.Value is safe on this branch.
			if (this.Width.HasValue)
			{
				// A custom size is created with a null name.
				paper.Size = new PaperSize(null, this.Width.Value, this.Height.Value);
			}
			else
			{
				// The type name is either the user's, already checked with HasType, or the A4
				// default.
				paper.Size = this.paperSizesRegistry.GetType(this.paperType);
			}

			if (this.Margins != null)
			{
				paper.Margins = new PaperMargins(this.Margins);
			}

			// ValidateArgs compares margins only with zero. These checks reject a paper whose
			// printing width or height, as the Paper reports it once size and margins are set, is
			// zero or less.
			if (paper.PaperPrintingWidth <= 0)
			{
				throw new CommandParsingException("Paper printing width is invalid, please increase the paper width or decrease margins.");
			}

			if (paper.PaperPrintingHeight <= 0)
			{
				throw new CommandParsingException("Paper printing height is invalid, please increase the paper height or decrease margins.");
			}

			return paper;
		}
	}
}
