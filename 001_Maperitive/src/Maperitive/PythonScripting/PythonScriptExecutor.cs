// Runs a Python script file in the engine's current scope, with its output going into the command log.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using Brejc.Common.FileSystem;
using Brejc.Common.Tasks;
using IronPython.Runtime.Exceptions;
using Karta.Extensibility;
using log4net;
using Microsoft.Scripting.Hosting;

namespace Maperitive.PythonScripting
{
    public interface IPythonScriptExecutor
    {
        void ExecutePythonFile(string fileName, ITaskExecutionContext context);
    }

    public class PythonScriptExecutor : IPythonScriptExecutor
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(PythonScriptExecutor));
        private readonly MaperitivePythonScriptEngine scriptEngine;
        private readonly IApplicationInfo applicationInfo;
        private readonly MaperitivePythonOutput output;

        public PythonScriptExecutor(IPythonScriptEngine scriptEngine, IApplicationInfo applicationInfo, IPythonOutput output)
        {
            // Casts to the concrete types, so any other implementation passed in makes the
            // constructor throw InvalidCastException.
            this.scriptEngine = (MaperitivePythonScriptEngine)scriptEngine;
            this.applicationInfo = applicationInfo;
            this.output = (MaperitivePythonOutput)output;
        }

        public void ExecutePythonFile(string fileName, ITaskExecutionContext context)
        {
            // Runs are serialised because the search paths, output streams, script_dir and scope
            // are all shared by the one engine, and concurrent scripts would mix them.
            lock (this.scriptEngine)
            {
                ScriptEngine engine = this.scriptEngine.Engine;
                // Resolving to a full path first makes a relative file name still yield an
                // absolute script directory.
                string scriptDir = Path.GetDirectoryName(Path.GetFullPath(fileName));
                maperipy.App.PrepareForRunningScript(context);
                maperipy.App.script_dir = scriptDir;

                // The script's own folder comes first, then the program's Python folder if it
                // exists, so a module next to the script shadows a library module with the same
                // name.
                List<string> searchPaths = new List<string> { scriptDir };
                string libDir = this.applicationInfo.GetAppDirectoryPath("Python");
                if (Directory.Exists(libDir))
                {
                    searchPaths.Add(libDir);
                }

                // Replaces the whole list, so each run sees only its own script folder.
                engine.SetSearchPaths(searchPaths);
                // Replaces the null streams set when the engine was created, so print output from
                // the script reaches the output streams.
                engine.Runtime.IO.SetOutput(this.output.OutputStream, Encoding.UTF8);
                engine.Runtime.IO.SetErrorOutput(this.output.ErrorStream, Encoding.UTF8);

                // The scope is shared across runs until Reload is called. __file__ is overwritten
                // on each run.
                ScriptScope scope = this.scriptEngine.Scope;
                scope.SetVariable("__file__", fileName);
                try
                {
                    engine.CreateScriptSourceFromFile(fileName, Encoding.UTF8).Execute(scope);
                }
                catch (SystemExitException ex)
                {
                    object otherCode;
                    // sys.exit() and sys.exit(0) count as a normal end. A non-zero code, or a
                    // non-integer one such as sys.exit("msg"), which arrives in otherCode, counts
                    // as a failure.
                    if (ex.GetExitCode(out otherCode) != 0 || otherCode != null)
                    {
                        throw this.Fail(engine, ex, false);
                    }
                }
                catch (ThreadAbortException ex)
                {
                    // Cancels the abort so the thread keeps running, then reports the run as
                    // interrupted.
                    Thread.ResetAbort();
                    throw this.Fail(engine, ex, true);
                }
                catch (Exception ex)
                {
                    // Any other exception, syntax errors included, is reported as an ordinary
                    // failure.
                    throw this.Fail(engine, ex, false);
                }
                finally
                {
                    // Python buffers its own stdout; empty that buffer before the last partial line is written.
                    engine.Execute("import sys\nsys.stdout.flush()\nsys.stderr.flush()", engine.CreateScope());
                    // Flushed after Python's own buffers so that the text they just released is
                    // passed on too.
                    this.output.Flush();
                }
            }
        }

        private PythonScriptException Fail(ScriptEngine engine, Exception ex, bool interrupted)
        {
            ExceptionOperations exceptionOperations = engine.GetService<ExceptionOperations>();
            // An interrupted run gets a fixed message. Any other failure is formatted by the
            // engine as a Python traceback.
            string message = interrupted ? "Python script has been interrupted." : exceptionOperations.FormatException(ex);
            log.Warn(message);
            // The message goes to both the program log and the Python error log.
            this.scriptEngine.Log.AddEntry(message);
            // Returned rather than thrown, so each catch block above throws it itself.
            return new PythonScriptException(ex.Message, ex, exceptionOperations, interrupted);
        }
    }
}
