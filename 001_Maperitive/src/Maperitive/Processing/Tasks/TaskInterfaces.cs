// Maperitive's task interfaces, made by ITaskFactory and filled in by the commands that start them.
using System;
using Brejc.Common.Tasks;
using Brejc.Geometry;
using Deska.Scripting;

namespace Maperitive.Processing.Tasks
{
    /// <summary>
    /// A task that runs a script. Script must be set before the task executes, because ExecuteTask
    /// reads it without checking for null.
    /// </summary>
    public interface IRunScriptTask : ITask
    {
        IScript Script { get; set; }
    }

    public interface IDownloadFileTask : ITask
    {
        Uri Url { get; set; }

        Action<Uri, string> DownloadSuccessfulAction { get; set; }
    }

    public enum DownloadOsmProtocol
    {
        Xapi,
        OverpassApi
    }

    public interface IDownloadOsmDataTask : ITask
    {
        Bounds2 Bounds { get; set; }

        string ServiceUrl { get; set; }

        DownloadOsmProtocol Protocol { get; set; }

        string Query { get; set; }
    }
}
