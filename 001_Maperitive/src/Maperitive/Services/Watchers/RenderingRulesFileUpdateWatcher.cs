namespace Maperitive.Services.Watchers
{
    using System;
    using System.IO;
    using Brejc.Common.Parsing;
    using Deska.Infrastructure;
    using Deska.Mvp;
    using Karta.RenderingRules;
    using log4net;
    using Maperitive.Gui.Models;
    using Maperitive.Gui.Presenters;

    /// <summary>
    /// Watches updates of the specified rules file.
    /// </summary>
    public class RenderingRulesFileUpdateWatcher : FileUpdateWatcher
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(RenderingRulesFileUpdateWatcher));

        #region Private fields

        private readonly IRenderingRulesLoader rulesLoader;
        private readonly IRenderingRuleset rules;
        private readonly IViewsManager viewsManager;
        private readonly ISyncContext syncContext;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="RenderingRulesFileUpdateWatcher"/> class.
        /// </summary>
        /// <param name="rulesLoader">The rules loader.</param>
        /// <param name="fileName">Name of the file.</param>
        /// <param name="rules">The rules.</param>
        /// <param name="viewsManager">The views manager.</param>
        /// <param name="syncContext">The synchronization context.</param>
        public RenderingRulesFileUpdateWatcher(
            IRenderingRulesLoader rulesLoader,
            string fileName, 
            IRenderingRuleset rules, 
            IViewsManager viewsManager, 
            ISyncContext syncContext)
            : base(fileName)
        {
            this.rulesLoader = rulesLoader;
            this.rules = rules;
            this.viewsManager = viewsManager;
            this.syncContext = syncContext;
        }

#if CODE_ANALYSIS
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
#endif
        public static void ReloadRules(
            string rulesFullPath,
            IRenderingRuleset rules,
            IRenderingRulesLoader rulesLoader,
            IViewsManager viewsManager,
            ISyncContext syncContext)
        {
            try
            {
                if (log.IsDebugEnabled)
                {
                    log.DebugFormat("Detected a change in the rules file '{0}'", rulesFullPath);
                }

                // Load it and try to copy it.
                ParsingResult<IRenderingRuleset> result = rulesLoader.LoadAndParseRules(rulesFullPath);
                if (!result.HasAnyErrorsOrWarnings)
                {
                    if (log.IsDebugEnabled)
                    {
                        log.DebugFormat("Successfully parsed the changed rules file '{0}'", rulesFullPath);
                    }

                    rules.CopyFrom(result.ParsedObject);
                }
                else
                {
                    RenderingRulesetParsingReport parsingReport = new RenderingRulesetParsingReport(
                        rulesFullPath,
                        result.ParsedText,
                        result.Events);

                    syncContext.Post(() =>
                    {
                        viewsManager.ShowDocument<RulesPresenter>(parsingReport);
                    });
                }
            }
            catch (Exception ex)
            {
                RenderingRulesFileUpdateWatcher.log.WarnFormat("Error loading rules file '{0}': {1}", rulesFullPath, ex);
            }
        }
        #endregion

        #region FileUpdateWatcher members

        /// <summary>
        /// Handles the file changed event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.IO.FileSystemEventArgs"/> instance containing the event data.</param>
        protected override void OnFileChangedDo(object sender, FileSystemEventArgs e)
        {
            RenderingRulesFileUpdateWatcher.ReloadRules(
                e.FullPath,
                this.rules,
                this.rulesLoader,
                this.viewsManager,
                this.syncContext);
        }

        #endregion
    }
}
