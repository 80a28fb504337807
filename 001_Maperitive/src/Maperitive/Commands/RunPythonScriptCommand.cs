/*
 * Runs a Python script file named by the "file" argument and reports Python errors to the task log
 * instead of rethrowing them. ExecuteTask resolves the file name to a full path. It then reloads
 * the Python engine and gives it the current execution context, and only then executes the file. A
 * PythonScriptException is sorted into one of three cases: a syntax error, an interrupted script,
 * or any other error. Each case produces a different log message.
 */
using Brejc.Common.Commands;
using Brejc.Common.Tasks;
using Karta.Extensibility;
using Maperitive.PythonScripting;
using Microsoft.Scripting;

#pragma warning disable 1591

namespace Maperitive.Commands
{
    [UserCommand(Alias = CommandAlias, Description = "runs a Python script", Hidden = true)]
    public class RunPythonScriptCommand : CommandTaskBase, IRunPythonScriptTask
    {
        public const string CommandAlias = "run-python";
        private readonly IPythonScriptExecutor pythonScriptExecutor;
        private readonly IPythonScriptEngine pythonScriptEngine;
        private readonly CommandShellContext commandShellContext;

        public RunPythonScriptCommand(IPythonScriptExecutor pythonScriptExecutor, IPythonScriptEngine pythonScriptEngine, CommandShellContext commandShellContext)
        {
            this.pythonScriptExecutor = pythonScriptExecutor;
            this.pythonScriptEngine = pythonScriptEngine;
            this.commandShellContext = commandShellContext;
        }

        public override string Title
        {
            get
            {
                return "Running Python Script";
            }
        }

        [UserCommandArgument(Name = "file", Description = "script file name")]
        public string ScriptFileName
        {
            get;
            set;
        }

        public override bool RequiresUserInput()
        {
            return false;
        }

        public override void Execute(ITaskExecutionContext context)
        {
            this.ExecuteTaskInlineOrOutline(context);
        }

        public override void ExecuteTask(ITaskExecutionContext context)
        {
            string scriptFileName = this.commandShellContext.ConvertToFullPath(this.ScriptFileName);
            try
            {
                // Reload and SetExecutionContext run before every execution, so each run starts
                // from a reloaded engine that logs to the current task context.
                this.pythonScriptEngine.Reload();
                this.pythonScriptEngine.SetExecutionContext(context);
                this.pythonScriptExecutor.ExecutePythonFile(scriptFileName, context);
            }
            catch (PythonScriptException ex)
            {
                if (ex.IsSyntaxError)
                {
                    // IsSyntaxError is taken to mean the inner exception is a Microsoft.Scripting
                    // SyntaxErrorException, and the cast relies on that.
                    SyntaxErrorException syntaxExc = (SyntaxErrorException)ex.InnerException;
                    context.LogError("Python error: ({0}) {1} (line {2}, column {3}) in file {4}", syntaxExc.ErrorCode, syntaxExc.Message, syntaxExc.Line, syntaxExc.Column, syntaxExc.SourcePath);
                    context.LogError("Source code: {0}", syntaxExc.GetCodeLine());
                    // The caret is indented by Column + 12 spaces to sit under the "Source code: "
                    // line. That prefix is 13 characters long, so for column 1 the caret lands at
                    // offset 13, under the first character of code.
                    context.LogError("{0}^", new string(' ', syntaxExc.Column + 12));
                }
                else if (ex.HasScriptBeenInterrupted)
                {
                    context.LogError("Python script has been interrupted.");
                }
                else
                {
                    // Other Python errors are formatted by the script engine's exception
                    // operations, which turn the inner exception into the message text.
                    context.LogError("Python error: {0}", ex.ExceptionOperations.FormatException(ex.InnerException));
                }
            }
        }
    }
}
