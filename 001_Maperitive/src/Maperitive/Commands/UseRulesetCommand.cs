/*
 * Makes one rendering ruleset active, chosen by exactly one of location, alias or one-based index.
 * A location not yet known is registered first, the ruleset may be given a new alias, and its
 * rules are loaded and parsed the first time it is used. It then becomes the registry's active
 * ruleset and the main map's default, and its location is set into the file-set parameter.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Brejc.Common.Commands;
using Brejc.Common.Parsing;
using Brejc.Common.Tasks;
using Karta;
using Karta.MapControlling;
using Karta.RenderingRules;
using Karta.Scripting.Parameters;
using Maperitive.Gui.Models;
using Maperitive.Gui.Presenters;
using Maperitive.Services;
using Deska.Infrastructure;
using Deska.Mvp;

namespace Maperitive.Commands {
	[UserCommand(Alias = CommandAlias, Description = "activates a specific ruleset", HelpLink = "UseRuleset")]
	public class UseRulesetCommand : UserCommandBase {
		public const string CommandAlias = "use-ruleset";

		private string alias;
		private int? index;
		private string location;
		private string asAlias;

		private readonly IRenderingRulesLoader renderingRulesLoader;
		private readonly IRenderingRulesetsRegistry rulesetsRegistry;
		private readonly IMap map;
		private readonly CommandShellContext commandShellContext;

		[SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")]
		private readonly IViewsManager viewsManager;
		[SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")]
		private readonly ISyncContext syncContext;

		private readonly FileSetScriptingParameter fileSetScriptingParameter;

		/// <summary>
		/// Written by LoadRules only on a successful parse and copied into the registration by
		/// Execute; it is not cleared between runs.
		/// </summary>
		private IRenderingRuleset loadedRuleset;
		
		public UseRulesetCommand( IRenderingRulesLoader renderingRulesLoader, IRenderingRulesetsRegistry rulesetsRegistry,
			IMainMapContext mainMapContext, CommandShellContext commandShellContext,
			IViewsManager viewsManager, ISyncContext syncContext,
			FileSetScriptingParameter fileSetScriptingParameter ){
			this.renderingRulesLoader = renderingRulesLoader;
			this.rulesetsRegistry = rulesetsRegistry;
			this.map = mainMapContext.MainMap;
			this.commandShellContext = commandShellContext;
			this.viewsManager = viewsManager;
			this.syncContext = syncContext;
			this.fileSetScriptingParameter = fileSetScriptingParameter;
		}

		[UserCommandArgument(Description = "ruleset location", Optional = true, Default = true)]
		public string Location {
			get { return location; }
			set { location = value; }
		}

		[UserCommandArgument(Description = "ruleset alias", Optional = true)]
		public string Alias {
			get { return alias; }
			set { alias = value; }
		}

		[UserCommandArgument(Description = "ruleset index", Optional = true)]
		public int? Index {
			get { return index; }
			set { index = value; }
		}

		[UserCommandArgument(Name = "as-alias", Description = "new alias", Optional = true)]
		public string AsAlias {
			get { return asAlias; }
			set { asAlias = value; }
		}
		
		public override void Execute( ITaskExecutionContext context ){
			ValidateArgs();
			RenderingRulesetRegistration ruleset;
			// ValidateArgs guarantees exactly one identifier, so this order only chooses the
			// lookup.
			if ( !String.IsNullOrEmpty( location ) ){
				ruleset = FindRulesetByLocation();
			} else if ( !String.IsNullOrEmpty( alias ) ){
				ruleset = FindRulesetByAlias();
			} else {
				ruleset = FindRulesetByIndex();
			}
			// The rename happens before loading, so a later load failure still leaves the new
			// alias in place.
			if ( !String.IsNullOrEmpty( asAlias ) ){
				if ( ruleset.BuiltIn ){
					throw new CommandExecutionException( "You cannot change the alias for a built-in ruleset" );
				}
				rulesetsRegistry.ChangeAlias( ruleset, asAlias );
			}
			// Rules are parsed once per registration; later uses reuse ruleset.Rules without
			// reading the file again.
			if ( !ruleset.AreRulesLoaded ){
				LoadRules( ruleset, context );
				ruleset.Rules = loadedRuleset;
			}
			// Activation goes through the location, whichever argument found the ruleset.
			rulesetsRegistry.SetActiveRulesetByLocation( ruleset.Location );
			map.DefaultRuleset = ruleset.Rules;
			fileSetScriptingParameter.FileSet.SetFile( ruleset.Location );
		}

		private void ValidateArgs(){
			// Empty strings count as not given, while any index counts, including zero: alias ""
			// with index 2 gives a count of 1 and passes, and alias "a" with index 2 gives 2 and
			// fails.
			int specifiedRulesetArgsCount = 0;
			if ( !String.IsNullOrEmpty( location ) ){
				specifiedRulesetArgsCount++;
			}
			if ( !String.IsNullOrEmpty( alias ) ){
				specifiedRulesetArgsCount++;
			}
			if ( index != null ){
				specifiedRulesetArgsCount++;
			}
			if ( specifiedRulesetArgsCount == 0 ){
				throw new CommandParsingException( "One of ruleset identification arguments needs to be specified" );
			}
			if ( specifiedRulesetArgsCount > 1 ){
				throw new CommandParsingException( "Only one of ruleset identification arguments can be specified" );
			}
		}

		private RenderingRulesetRegistration FindRulesetByIndex(){
			// The index is one-based: with three rulesets, index 1 gives position 0 and index 3
			// gives 2, while 0 or 4 fall outside 0..2 and are rejected.
			int rulesetIndex = index.Value - 1;
			if ( rulesetIndex >= rulesetsRegistry.RulesetCount || rulesetIndex < 0 ){
				throw new CommandExecutionException( "Ruleset index is out of range" );
			}
			return rulesetsRegistry.GetRulesetByIndex( rulesetIndex );
		}

		private RenderingRulesetRegistration FindRulesetByAlias(){
			// Checked first so an unknown alias is reported as a command error.
			if ( !rulesetsRegistry.HasRulesetWithAlias( alias ) ){
				throw new CommandExecutionException( "Unknown ruleset alias" );
			}
			return rulesetsRegistry.GetRulesetByAlias( alias );
		}

		private RenderingRulesetRegistration FindRulesetByLocation(){
			RenderingRulesetRegistration ruleset;
			string fullPath = commandShellContext.ConvertToFullPath( location );
			if ( rulesetsRegistry.IsRulesetRegistered( fullPath ) ){
				ruleset = rulesetsRegistry.GetRulesetByLocation( fullPath );
			} else {
				// An unregistered path is registered on the spot, so any path is accepted here; a
				// missing or unreadable file only shows up when LoadRules reads it.
				ruleset = rulesetsRegistry.RegisterRuleset( fullPath );
			}
			return ruleset;
		}

		private void LoadRules( RenderingRulesetRegistration registration, ITaskExecutionContext context ){
			RenderingRulesetParsingReport parsingReport;
			try {
				ParsingResult<IRenderingRuleset> parsingResult = renderingRulesLoader.LoadAndParseRules( registration.Location );
				// Warnings fail the load as well as errors, so a ruleset must parse cleanly to be
				// used.
				if ( parsingResult.HasAnyErrorsOrWarnings ){
					if ( context.IsInteractive ){
						parsingReport = new RenderingRulesetParsingReport( registration.Location, parsingResult.ParsedText, parsingResult.Events );
						// In interactive runs the report view is handed to syncContext.Post rather
						// than shown directly; the exception below is still thrown.
						syncContext.Post( delegate {
							viewsManager.ShowDocument<RulesPresenter>( parsingReport );
						} );
					}
					context.LogError( "Rendering rules could not be parsed:" );
					foreach ( ParsingEvent parsingEvent in parsingResult.Events ){
						context.LogError( parsingEvent.ToString() );
					}
					throw new CommandExecutionException( "Rendering rules could not be parsed" );
				} else {
					loadedRuleset = parsingResult.ParsedObject;
				}
			} catch ( System.IO.IOException ex ){
				// Only I/O failures are wrapped here; the parse-failure exception above is not an
				// IOException and passes through unchanged.
				throw new CommandExecutionException( "Could not load rules: {0}", ex.Message );
			}
		}
	}
}
