/*
 * Runs a script line by line as user commands in the given execution context, prefixing each parse
 * or execution failure with the line number where it happened. For file scripts, the command shell
 * context is told when the script begins and ends. The end is always signalled from a finally
 * block. A stopwatch started at execution feeds the completion hooks. These hooks write a
 * finished, failed or aborted message and beep at call depth 1 or less when the run took long
 * enough.
 */
using System;
using Brejc.Common.Commands;
using Brejc.Common.Props;
using Brejc.Common.Tasks;
using Deska.Scripting;
using Maperitive.Services;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics;

namespace Maperitive.Processing.Tasks
{
    public class RunScriptTask : TaskBase, IRunScriptTask
    {
        private IScript script;
        private readonly ICommandParser commandParser;
        private readonly CommandShellContext commandShellContext;
        private readonly IUserSettings userSettings;
        private readonly IBeeper beeper;
        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")]
        private readonly bool outermostTask;
        /// <summary>
        /// Started when ExecuteTask begins and never stopped, so the completion hooks see the time
        /// elapsed since the run started.
        /// </summary>
        private Stopwatch stopwatch = new Stopwatch();

        public RunScriptTask(ICommandParser commandParser, CommandShellContext commandShellContext,
            IUserSettings userSettings, IBeeper beeper, bool outermostTask)
        {
            this.commandParser = commandParser;
            this.commandShellContext = commandShellContext;
            this.userSettings = userSettings;
            this.beeper = beeper;
            this.outermostTask = outermostTask;
        }

        public override TaskType TaskType
        {
            get
            {
                return TaskType.Asynchronous;
            }
        }

        public override string Title
        {
            get
            {
                return "Running Script";
            }
        }

        public IScript Script
        {
            get
            {
                return this.script;
            }
            set
            {
                this.script = value;
            }
        }

        public override bool RequiresUserInput()
        {
            return false;
        }

        public override void ExecuteTask(ITaskExecutionContext context)
        {
            bool hasIncreasedStackDepth;

            // Counts from 1 and advances after each line, blank or not, so when an exception is
            // caught it names the line being processed. For lines a, blank, b with b failing, the
            // value is 3.
            int currentLineNumber = 1;

            if (this.script is FileScript)
            {
                this.commandShellContext.MarkScriptBeginning(((FileScript)this.script).ScriptFileName);
            }

            this.stopwatch.Start();
            try
            {
                foreach (string input in this.script.EnumerateLines())
                {
                    // Reset for each line so the finally block undoes only a depth increase made
                    // for this line.
                    hasIncreasedStackDepth = false;
                    string trimmedInput = input.Trim();

                    try
                    {
                        // Whitespace-only lines are not echoed or parsed, but they still advance
                        // the line number.
                        if (trimmedInput.Length > 0)
                        {
                            context.Write("> {0}", trimmedInput);
                            using (Brejc.Common.Misc.FactoryLease<IUserCommand> commandLease = this.commandParser.Parse(trimmedInput))
                            {
                                // we might get an empty command if the user types a blank line
                                if (commandLease.Obj != null)
                                {
                                    // Depth rises just before Execute and is lowered in the
                                    // finally block. A command that runs a nested script therefore
                                    // runs it one level deeper, and the depth is restored even
                                    // when the command throws.
                                    context.IncreaseCallDepth();
                                    hasIncreasedStackDepth = true;
                                    commandLease.Obj.Execute(context);
                                }
                            }
                        }

                        currentLineNumber++;

                        // Abort is checked only between lines, after the current command's Execute
                        // has returned.
                        if (context.ShouldAbort)
                        {
                            break;
                        }
                    }
                    catch (CommandParsingException parsingException)
                    {
                        throw new CommandParsingException("Script parsing error (line {0}): {1}", currentLineNumber, parsingException.Message);
                    }
                    catch (CommandExecutionException executionException)
                    {
                        throw new CommandExecutionException("Script execution error (line {0}): {1}", currentLineNumber, executionException.Message);
                    }
                    finally
                    {
                        if (hasIncreasedStackDepth)
                        {
                            context.DecreaseCallDepth();
                        }
                    }
                }
            }
            catch (System.IO.FileNotFoundException) when (this.script is FileScript && !System.IO.File.Exists(((FileScript)this.script).ScriptFileName))
            {
                // This translation applies only to a file script whose file does not exist. A
                // FileNotFoundException thrown while the script file exists propagates unchanged.
                throw new CommandExecutionException("Script file '{0}' does not exist.", ((FileScript)this.script).ScriptFileName);
            }
            finally
            {
                // Pairs with MarkScriptBeginning and runs on normal completion, on abort and on
                // every exception, so the shell context always sees the script end.
                if (this.script is FileScript)
                {
                    this.commandShellContext.MarkScriptEnd();
                }
            }
        }

        public override void AfterSuccess(ITaskExecutionContext context, bool runningInsideScript)
        {
            base.AfterSuccess(context, runningInsideScript);
            context.Write("SCRIPT FINISHED");
            // A beep is considered only at call depth 1 or less, so scripts run at a deeper call
            // depth stay silent.
            if (context.CallDepth <= 1)
            {
                this.Beep(true);
            }
        }

        public override void AfterFailure(ITaskExecutionContext context)
        {
            base.AfterFailure(context);            
            context.LogError("SCRIPT FAILED");
            if (context.CallDepth <= 1)
            {
                this.Beep(false);
            }
        }

        public override void AfterAbortion(ITaskExecutionContext context)
        {
            base.AfterAbortion(context);            
            context.LogError("SCRIPT ABORTED");
            if (context.CallDepth <= 1)
            {
                this.Beep(false);
            }
        }

        /// <summary>
        /// Beeps only if the stopwatch shows at least the number of seconds read from the
        /// scripts.completion-signal.min-duration-sec user setting, with 5 passed alongside the
        /// key. With a value of 5, a 3-second run stays silent, while a 12-second run gives an
        /// information beep on success or an error beep on failure or abort.
        /// </summary>
        private void Beep(bool successful)
        {
            if (this.stopwatch.Elapsed.TotalSeconds >= this.userSettings.Get2("scripts.completion-signal.min-duration-sec", 5))
            {
                this.beeper.Beep(successful ? MessageBeepType.IconInformation : MessageBeepType.IconError);
            }
        }
    }
}
