/*
 * Task contract carrying the file name of a Python script.
 */
using Brejc.Common.Tasks;

namespace Maperitive.Commands
{
    public interface IRunPythonScriptTask : ITask
    {
        string ScriptFileName { get; set; }
    }
}
