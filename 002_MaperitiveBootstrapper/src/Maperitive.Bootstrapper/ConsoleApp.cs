/*
 * Updates an installation in place. It parses the arguments, polls the running processes until
 * none matches the given executable path, and copies every file under the current directory into
 * the destination tree. It then optionally relaunches the program. Files directly inside
 * first-level subfolders named rules or scripts are backed up before they are overwritten. All
 * machine access goes through IOperatingSystem. Failures after parsing are logged and followed by
 * a ten-second pause.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace Maperitive.Bootstrapper
{
	public class ConsoleApp
	{
		private readonly string[] args;
		private readonly IOperatingSystem operatingSystem;
		/// <summary>
		/// Lower-case folder names; MakeBackupFileIfNeeded lower-cases the destination folder name
		/// before looking it up here.
		/// </summary>
		private readonly HashSet<string> subdirsWithBackup;

		public ConsoleApp(string[] args, IOperatingSystem operatingSystem)
		{
			this.args = args;
			this.operatingSystem = operatingSystem;
			this.subdirsWithBackup = new HashSet<string>();
			this.subdirsWithBackup.Add("rules");
			this.subdirsWithBackup.Add("scripts");
		}

		public void Start()
		{
			// Parsing sits outside the try, so bad or missing arguments throw out of Start without
			// the logged pause.
			CommandLineOptions options = ParseOptions(this.args);
			try
			{
				WaitForMaperitiveToStop(options.MaperitiveExe);
				CopyFilesToDestDir(options.DestinationDir);
				if(options.RestartMaperitive)
				{
					Wait(2, "restarting Maperitive");
					StartMaperitive(options.MaperitiveExe);
				}
			}
			catch(Exception ex)
			{
				Log("Error while updating: {0}", ex);
				Wait(10, "aborting the update");
			}
		}

		private static CommandLineOptions ParseOptions(IList<string> args)
		{
			// A first argument such as "v1" selects the versioned format, e.g. "v1 C:\dest
			// C:\app\Maperitive.exe -r"; anything else is read as the old format.
			if(args[0].StartsWith("v"))
			{
				return ParseNewStyleOptions(args);
			}
			else
			{
				return ParseOldStyleOptions(args);
			}
		}

		private static CommandLineOptions ParseNewStyleOptions(IList<string> args)
		{
			CommandLineOptions options = new CommandLineOptions();
			// "v1" becomes "1" and parses to 1; a non-numeric suffix throws FormatException.
			int protocolVersion = int.Parse(args[0].Substring(1), CultureInfo.InvariantCulture);
			if(protocolVersion != 1)
			{
				throw new NotSupportedException("The bootstrapper does not support this version of the update mechanism.");
			}
			options.DestinationDir = args[1];
			options.MaperitiveExe = args[2];
			options.RestartMaperitive = false;
			// Only an exact "-r" as the fourth argument turns restart on; further arguments are
			// ignored.
			if(args.Count > 3 && args[3] == "-r")
			{
				options.RestartMaperitive = true;
			}
			return options;
		}

		private static CommandLineOptions ParseOldStyleOptions(IList<string> args)
		{
			// The old format needs exactly three arguments; the first is not read, and restart is
			// always on.
			if(args.Count != 3)
			{
				throw new ArgumentException();
			}

			CommandLineOptions options = new CommandLineOptions();
			options.RestartMaperitive = true;
			options.DestinationDir = args[1];
			options.MaperitiveExe = args[2];
			return options;
		}

		private void WaitForMaperitiveToStop(string maperitiveExe)
		{
			Log("Waiting for Maperitive to stop...");
			while(true)
			{
				if(HasMaperitiveStopped(maperitiveExe))
				{
					break;
				}
				// Let's sleep for a while
				this.operatingSystem.Wait(TimeSpan.FromSeconds(1));
			}
		}

		private bool HasMaperitiveStopped(string maperitiveExe)
		{
			// The match is a case-insensitive comparison of whole paths, so the executable must be
			// given as the same full path the running process reports.
			foreach(string runningProcessFileName in this.operatingSystem.ListRunningProcesses())
			{
				if(string.Compare(runningProcessFileName, maperitiveExe, StringComparison.OrdinalIgnoreCase) == 0)
				{
					return false;
				}
			}

			return true;
		}

		private void Wait(int waitTime, string doingWhat)
		{
			Log("Sleeping for {0} seconds before {1}...", waitTime, doingWhat);
			this.operatingSystem.Wait(TimeSpan.FromSeconds(waitTime));
		}

		private void CopyFilesToDestDir(string destinationDir)
		{
			Log("Updating files...");
			CopyStructureRecursive(operatingSystem.CurrentDirectory, destinationDir, 0);
		}

		private void StartMaperitive(string maperitiveExe)
		{
			Log("Restarting Maperitive...");
			if(this.operatingSystem.IsMono)
			{
				// Under Mono the executable is passed to the mono launcher as an argument instead
				// of being started itself.
				string arguments = string.Format(CultureInfo.InvariantCulture, "--desktop --debug=casts \"{0}\"", maperitiveExe);
				RunProgram("mono", arguments, Path.GetDirectoryName(maperitiveExe));
			}
			else
			{
				RunProgram(maperitiveExe, null, Path.GetDirectoryName(maperitiveExe));
			}
		}

		/// <summary>
		/// Depth 0 is the source root; each nested folder adds one, and MakeBackupFileIfNeeded uses
		/// the depth.
		/// </summary>
		private void CopyStructureRecursive(string sourceDirPath, string destinationDirPath, int depth)
		{
			foreach(FileEntry entry in this.operatingSystem.ListDirectoryContents(sourceDirPath))
			{
				switch(entry.EntryType)
				{
					case FileEntry.FileEntryType.File:
					{	
						string destFilePath = Path.Combine(destinationDirPath, entry.LocalName);
						// Destination folders are created only when a file is copied into them, so
						// empty source folders produce nothing.
						if(!operatingSystem.DirectoryExists(destinationDirPath))
						{
							operatingSystem.CreateDirectory(destinationDirPath);
						}
						// The backup is taken before the copy, so it holds the previous content.
						MakeBackupFileIfNeeded(destinationDirPath, entry.LocalName, depth);
						operatingSystem.CopyFile(entry.FullPath, destFilePath);
						break;
					}
					case FileEntry.FileEntryType.Dir:
					{
						string destDirPath = Path.Combine(destinationDirPath, entry.LocalName);
						CopyStructureRecursive(entry.FullPath, destDirPath, depth + 1);
						break;
					}
				}
			}
		}

		private void MakeBackupFileIfNeeded(string directoryPath, string localFileName, int depth)
		{
			string updatedDirName = Path.GetFileName(directoryPath);
			// Only files one level down qualify. For example, source "rules\a.txt" arrives with
			// destination folder "...\rules" at depth 1 and is backed up, while "rules\sub\b.txt"
			// at depth 2 is not. Path.GetFileName returns null only for a null path.
			if(updatedDirName == null || depth != 1)
			{
				return;
			}
			updatedDirName = updatedDirName.ToLowerInvariant();
			if(this.subdirsWithBackup.Contains(updatedDirName))
			{
				this.operatingSystem.BackupFile(Path.Combine(directoryPath, localFileName));
			}
		}

		private void RunProgram(string programExeFileName, string commandLineArguments, string workingDirectory)
		{
			this.operatingSystem.RunProgram(programExeFileName, commandLineArguments, workingDirectory);
		}

		private void Log(string format, params object[] logArgs)
		{
			this.operatingSystem.Log(format, logArgs);
		}
	}
}
