/*
 * Moves a file-based map source out of temporary storage into the script's directory, keeping its
 * file name, and then points the source at the new path. Sources whose file is not in temporary
 * storage are left alone.
 */
using System.IO;
using Brejc.Common.FileSystem;
using Karta;

namespace Maperitive.Commands
{
    public class SaveMapScriptHelper : ISaveMapScriptHelper
    {
        private readonly IFileSystem fileSystem;
        private readonly ITemporaryFileStorage temporaryFileStorage;


        public SaveMapScriptHelper(IFileSystem fileSystem, ITemporaryFileStorage temporaryFileStorage)
        {
            this.fileSystem = fileSystem;
            this.temporaryFileStorage = temporaryFileStorage;
        }

        public void MoveSourceOutOfTempStorage(IFileBased fileBasedSource, string scriptDir)
        {
            if (this.temporaryFileStorage.IsInTempStorage(fileBasedSource.FileName))
            {
                string newLocation = Path.Combine(scriptDir, Path.GetFileName(fileBasedSource.FileName));
                // The directory is created first so the move has somewhere to go. FileName is
                // updated only after the move.
                this.fileSystem.EnsureDirectoryExists(scriptDir);
                this.fileSystem.MoveFile(fileBasedSource.FileName, newLocation);
                fileBasedSource.FileName = newLocation;
            }
        }
    }
}
