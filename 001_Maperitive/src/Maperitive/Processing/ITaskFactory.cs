// The typed factory for Maperitive's tasks; the container implements it (AddFactory<ITaskFactory>).
using Brejc.Common.Misc;
using Brejc.DemLibrary.Shading;
using Karta.Services.Tiling;
using Karta.Services.Tiling.MBTiles;
using Maperitive.Commands;
using Maperitive.Processing.Tasks;

namespace Maperitive.Processing
{
    /// <summary>
    /// The container builds every task. The only arguments that reach a task are the outermost flag
    /// of CreateRunScriptTask and the shader of CreateGenerateReliefImageTask.
    /// </summary>
    public interface ITaskFactory : IFactory
    {
        IRunScriptTask CreateRunScriptTask(bool outermostTask);

        IRunPythonScriptTask CreateRunPythonScriptTask();

        CheckForUpdatesTask CreateCheckForUpdatesTask();

        DeleteTempFilesTask CreateDeleteTempFilesTask();

        IDownloadFileTask CreateDownloadFileTask();

        IDownloadOsmDataTask CreateDownloadOsmDataTask();

        GenerateReliefImageTask CreateGenerateReliefImageTask(IReliefPixelShader reliefPixelShader);

        GenerateReliefContoursTask CreateGenerateReliefContoursTask();

        ITileGenerationTask CreateTileGenerationTask();

        IMBTilesGenerationTask CreateMBTilesGenerationTask();
    }
}
