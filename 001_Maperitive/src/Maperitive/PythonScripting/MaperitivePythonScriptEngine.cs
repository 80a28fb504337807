// The process's IronPython engine: made once with maperipy loaded and its facades initialised; Reload gives a fresh scope.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Brejc.Common.Tasks;
using IronPython.Hosting;
using IronPython.Runtime;
using Karta.Extensibility;
using Microsoft.Scripting.Hosting;
using TreasureChest;

namespace Maperitive.PythonScripting
{
    public class MaperitivePythonScriptEngine : IPythonScriptEngine
    {
        private readonly IChestMaster chest;
        private readonly IPythonScriptErrorLog log;
        /// <summary>
        /// Guards both creating the engine and clearing modules in Reload.
        /// </summary>
        private readonly object engineLock = new object();
        private ScriptEngine engine;
        private ScriptScope scope;
        /// <summary>
        /// The keys present in sys.modules right after the engine is built. Reload keeps only
        /// these.
        /// </summary>
        private HashSet<object> builtInModules;

        public MaperitivePythonScriptEngine(IChestMaster chest, IPythonScriptErrorLog log)
        {
            this.chest = chest;
            this.log = log;
        }

        public IPythonScriptErrorLog Log
        {
            get { return this.log; }
        }

        public ScriptEngine Engine
        {
            get
            {
                // The engine is built on first access.
                this.EnsureEngine();
                return this.engine;
            }
        }

        public ScriptScope Scope
        {
            get
            {
                // The first access to Scope goes through Reload, which also builds the engine if
                // needed.
                if (this.scope == null)
                {
                    this.Reload();
                }

                return this.scope;
            }
        }

        public void Reload()
        {
            lock (this.engineLock)
            {
                this.EnsureEngine();
                PythonDictionary modules = this.SysModules;
                // Copies the keys first so entries can be removed while looping. Removing a module
                // makes a later import load it again from its file instead of reusing the cached
                // copy.
                foreach (object key in modules.Keys.ToList())
                {
                    if (!this.builtInModules.Contains(key))
                    {
                        modules.Remove(key);
                    }
                }

                // A new scope drops every variable that earlier scripts left behind.
                this.scope = this.engine.CreateScope();
            }
        }

        public void SetExecutionContext(ITaskExecutionContext context)
        {
            maperipy.App.PrepareForRunningScript(context);
        }

        private PythonDictionary SysModules
        {
            // Reads the engine field directly, so it must only be used once the engine exists.
            get { return Python.GetSysModule(this.engine).GetVariable<PythonDictionary>("modules"); }
        }

        private void EnsureEngine()
        {
            lock (this.engineLock)
            {
                if (this.engine != null)
                {
                    return;
                }

                // Python makes sys.stdout and sys.stderr with the output encoding the runtime has when the engine starts,
                // so set UTF-8 (what MaperitivePythonOutputStream decodes) before that, whatever the console's encoding is
                ScriptRuntime runtime = Python.CreateRuntime(new Dictionary<string, object> { { "FullFrames", true } });
                // Output is discarded until the executor attaches real streams for a script run.
                runtime.IO.SetOutput(Stream.Null, Encoding.UTF8);
                runtime.IO.SetErrorOutput(Stream.Null, Encoding.UTF8);
                ScriptEngine newEngine = Python.GetEngine(runtime);
                // Loaded so that scripts can import the maperipy types.
                newEngine.Runtime.LoadAssembly(typeof(maperipy.App).Assembly);

                // The facades are set up before the engine is published, so scripts never see
                // facades that have not been initialised.
                this.InitializeFacade(typeof(maperipy.App));
                this.InitializeFacade(typeof(maperipy.Map));
                this.InitializeFacade(typeof(maperipy.DataStore));
                this.InitializeFacade(typeof(maperipy.Bitmap));
                this.InitializeFacade(typeof(maperipy.SrsUtils));
                this.InitializeFacade(typeof(maperipy.relief.HillShadingProcessor));
                this.InitializeFacade(typeof(maperipy.relief.ReliefUtils));

                // Assigned last: if any Initialize call throws, the engine stays null and the next
                // call builds it again.
                this.engine = newEngine;
                // Taken after the maperipy assembly is loaded, so whatever modules are in
                // sys.modules at this point survive every Reload.
                this.builtInModules = new HashSet<object>(this.SysModules.Keys);
            }
        }

        // Calls the facade's static Initialize with each parameter fetched from the chest.
        private void InitializeFacade(Type facadeType)
        {
            MethodInfo initialize = facadeType.GetMethod("Initialize", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
            // A parameter whose type the chest itself implements receives the chest. Every other
            // parameter receives the chest's instance of that type.
            object[] args = initialize.GetParameters()
                .Select(p => p.ParameterType.IsInstanceOfType(this.chest) ? this.chest : this.chest.Fetch(p.ParameterType).Instance)
                .ToArray();
            // Invoked with a null target because Initialize is static.
            initialize.Invoke(null, args);
        }
    }
}
