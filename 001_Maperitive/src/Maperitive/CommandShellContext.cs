/*
 * Tracks the shell's current directory and a stack of script files being run, so relative names
 * are resolved against that directory and the innermost running script is known. Every
 * MarkScriptBeginning call needs a matching MarkScriptEnd. CurrentScriptFileName is null when no
 * script runs, and Stack.Pop throws on an empty stack.
 */
using System;
using System.IO;
using System.Collections.Generic;
namespace Maperitive
{
    public class CommandShellContext
    {
        private string currentDirectory = Environment.CurrentDirectory;
        public string CurrentDirectory
        { 
            get
            {
				return currentDirectory;
			}
            set
            {
				currentDirectory = value;
			}
        }
        
        private Stack<string> scriptsFileNames = new Stack<string>();
        public string CurrentScriptFileName
        {
			get
			{
				if (scriptsFileNames.Count > 0)
				{
					return scriptsFileNames.Peek();
				}
				return null;
			}
        }
        
        public string ConvertToFullPath(string fileName)
        {
            if (Path.IsPathRooted(fileName))
            {
                return fileName;
            }
            // A relative name is joined to the current directory, so "a.mscript" in "C:\maps"
            // becomes "C:\maps\a.mscript".
            return Path.Combine(currentDirectory, fileName);
        }
        public void MarkScriptBeginning(string scriptFileName)
        {
            scriptsFileNames.Push(this.ConvertToFullPath(scriptFileName));
        }
        public void MarkScriptEnd()
        {
            scriptsFileNames.Pop();
        }
    }
}
