/*
 * Moves a file-based map source from temporary storage into a script directory.
 */
using Karta;

namespace Maperitive.Commands
{
    public interface ISaveMapScriptHelper
    {
        void MoveSourceOutOfTempStorage(IFileBased fileBasedSource, string scriptDir);
    }
}
