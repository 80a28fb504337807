namespace Maperitive.Scripting
{
    using System;
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;
    using Brejc.Common.Commands;
    using Brejc.Common.Misc;
    using Brejc.Common.Props;
    using Brejc.Common.Tasks;
    using Deska.Scripting;
    using Karta.Infrastructure;
    using Maperitive.Processing;
    using Maperitive.Processing.Tasks;
    using Maperitive.Services;
    using log4net;

    public class ScriptExecutor : IScriptExecutor
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(ScriptExecutor));

        private int maxScriptDepth = 5;

        #region Services

        private readonly ICommandParser commandParser;
        private readonly SynchronousCommandLogTaskExecutionContext synchronousCommandLogTaskExecutionContext;
        private readonly IAsynchronousCommandLogTaskExecutor asynchronousCommandLogTaskExecutor;
        private readonly ITaskFactory taskFactory;
        private readonly IErrorReporter errorReporter;
        private readonly IUserSettings userSettings;
        private readonly IBeeper beeper;

        #endregion

        #region Constructors

        public ScriptExecutor(
            ICommandParser commandParser,
            SynchronousCommandLogTaskExecutionContext synchronousCommandLogTaskExecutionContext,
            IAsynchronousCommandLogTaskExecutor asynchronousCommandLogTaskExecutor,
            ITaskFactory taskFactory,
            IErrorReporter errorReporter,
            IUserSettings userSettings,
            IBeeper beeper)
        {
            this.commandParser = commandParser;
            this.synchronousCommandLogTaskExecutionContext = synchronousCommandLogTaskExecutionContext;
            this.asynchronousCommandLogTaskExecutor = asynchronousCommandLogTaskExecutor;
            this.taskFactory = taskFactory;
            this.errorReporter = errorReporter;
            this.userSettings = userSettings;
            this.beeper = beeper;
        }

        #endregion

        #region IScriptExecutor members

        /// <summary>
        /// Script execution depth - used to block infinite recursive script calls.
        /// </summary>
        /// <value>The max script depth.</value>
        public int MaxScriptDepth
        {
            get { return this.maxScriptDepth; }
            set { this.maxScriptDepth = value; }
        }

        /// <summary>
        /// Executes the specified command.
        /// </summary>
        /// <param name="command">The command.</param>
#if CODE_ANALYSIS
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
#endif
        public void ExecuteCommand(IUserCommand command)
        {
            Stopwatch sw = new Stopwatch();
            sw.Start();
            try
            {
                this.synchronousCommandLogTaskExecutionContext.SilentMode = true;
                command.Execute(this.synchronousCommandLogTaskExecutionContext);
                this.Beep(sw, true);
            }
            catch (CommandParsingException ex)
            {
                this.Beep(sw, false);
                this.synchronousCommandLogTaskExecutionContext.LogError("Error parsing command: {0}", ex.Message);
            }
            catch (CommandExecutionException ex)
            {
                this.Beep(sw, false);
                if (!String.IsNullOrEmpty(ex.Message))
                {
                    this.synchronousCommandLogTaskExecutionContext.LogError(ex.Message);
                }
                this.synchronousCommandLogTaskExecutionContext.LogError("Failed");
            }
            catch (Exception ex)
            {
                this.errorReporter.ReportError(ex);
            }
        }

        /// <summary>
        /// Parses and executes ths specified command.
        /// </summary>
        /// <param name="commandText">The command text.</param>
        /// <returns><c>true</c> if the command was successfully executed, <c>false</c> otherwise.</returns>
#if CODE_ANALYSIS
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
#endif
        public bool ExecuteCommand(string commandText, CommandExecutionFlags flags)
        {
            if (log.IsInfoEnabled)
            {
                log.InfoFormat("Executing command '{0}'", commandText);
            }
            bool showCommandInLog = ((flags & CommandExecutionFlags.SilentExecutionMode) == 0);
            bool forceSynchronousMode = ((flags & CommandExecutionFlags.ForceSynchronousExecutionMode) != 0);

            bool increasedCallDepth = false;
            Stopwatch sw = new Stopwatch();
            sw.Start();
            try
            {
                this.synchronousCommandLogTaskExecutionContext.ForceSynchronousExecution = forceSynchronousMode;
                this.synchronousCommandLogTaskExecutionContext.SilentMode = (!showCommandInLog);
                
                if (showCommandInLog)
                {
                    this.synchronousCommandLogTaskExecutionContext.Write("> {0}", commandText);
                    this.synchronousCommandLogTaskExecutionContext.IncreaseCallDepth();
                    increasedCallDepth = true;
                }
                
                using (FactoryLease<IUserCommand> lease = this.commandParser.Parse(commandText))
                {
                    if (lease.Obj != null)
                    {
                        lease.Obj.Execute(this.synchronousCommandLogTaskExecutionContext);
                    }
                    this.Beep(sw, true);
                    this.synchronousCommandLogTaskExecutionContext.ForceSynchronousExecution = false;
                    this.synchronousCommandLogTaskExecutionContext.SilentMode = false;
                    return true;
                }
            }
            catch (CommandParsingException ex)
            {
                this.synchronousCommandLogTaskExecutionContext.ForceSynchronousExecution = false;
                this.synchronousCommandLogTaskExecutionContext.SilentMode = false;

                this.Beep(sw, false);
                this.synchronousCommandLogTaskExecutionContext.LogError("Error parsing command: {0}", ex.Message);
            }
            catch (CommandExecutionException ex)
            {
                this.synchronousCommandLogTaskExecutionContext.ForceSynchronousExecution = false;
                this.synchronousCommandLogTaskExecutionContext.SilentMode = false;
                
                this.Beep(sw, false);

                if (!String.IsNullOrEmpty(ex.Message))
                {
                    this.synchronousCommandLogTaskExecutionContext.LogError(ex.Message);
                }
                this.synchronousCommandLogTaskExecutionContext.LogError("Failed");
            }
            catch (Exception ex)
            {
                this.synchronousCommandLogTaskExecutionContext.ForceSynchronousExecution = false;
                this.synchronousCommandLogTaskExecutionContext.SilentMode = false;

                this.errorReporter.ReportError(ex);
            }
            finally
            {
                if (increasedCallDepth)
                {
                    this.synchronousCommandLogTaskExecutionContext.DecreaseCallDepth();
                }
            }
            return false;
        }

        /// <summary>
        /// Executes the given script as an asynchronous task.
        /// </summary>
        /// <param name="script">The script.</param>
        public void ExecuteScript(IScript script)
        {
            IRunScriptTask runScriptTask = this.taskFactory.CreateRunScriptTask(true);
            runScriptTask.Script = script;
            this.asynchronousCommandLogTaskExecutor.BeginTask(runScriptTask);
        }

        /// <summary>
        /// Executes the specified script/
        /// Inherits the specified context's call depth.
        /// </summary>
        /// <param name="script">The script.</param>
        /// <param name="currentContext">The current context.</param>
        /// <param name="inInteractiveMode">Interactive mode flag.</param>
        public void ExecuteScript(IScript script, ITaskExecutionContext currentContext, bool inInteractiveMode)
        {
            IRunScriptTask runScriptTask = this.taskFactory.CreateRunScriptTask(false);
            runScriptTask.Script = script;
            this.asynchronousCommandLogTaskExecutor.CallDepth = currentContext.CallDepth;
            this.asynchronousCommandLogTaskExecutor.BeginTask(runScriptTask);
        }

        /// <summary>
        /// Stops the currently running task if any.
        /// </summary>
        public void TellCurrentRunningTaskToStop()
        {
            this.asynchronousCommandLogTaskExecutor.TellTaskToStop();
        }

        #endregion

        #region Private methods

        private void Beep(Stopwatch stopwatch, bool successful)
        {
            if (stopwatch.Elapsed.TotalSeconds >= this.userSettings.Get2<int>("scripts.completion-signal.min-duration-sec", 5))
            {
                this.beeper.Beep(successful ? MessageBeepType.Ok : MessageBeepType.Error);
            }
        }

        #endregion
    }
}
