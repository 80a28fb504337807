/*
 * Implements IOperatingSystem for the local machine with the standard .NET file, directory,
 * process, console and threading APIs.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace Maperitive.Bootstrapper
{
	public class OperatingSystem : IOperatingSystem
	{
		public string CurrentDirectory
		{
			get { return Environment.CurrentDirectory; }
		}

		public bool IsMono
		{
			// The Mono.Runtime type exists only under the Mono runtime, so a successful lookup
			// means Mono.
			get { return Type.GetType("Mono.Runtime") != null; }
		}

		public void CopyFile(string sourceFileName, string destFileName)
		{
			// Overwrite is on, so existing destination files are replaced.
			File.Copy(sourceFileName, destFileName, true);
		}

		public void BackupFile(string fileName)
		{
			try
			{
				// The backup sits beside the file as name plus ".backup" and replaces any earlier
				// backup. A failure, such as a missing file on a first install, is only logged, so
				// the update continues.
				File.Copy(fileName, fileName + ".backup", true);
			}
			catch(Exception ex)
			{
				Log("Could not make a backup file of '{0}': {1}", fileName, ex);
			}
		}

		public void CreateDirectory(string directoryPath)
		{
			Directory.CreateDirectory(directoryPath);
		}

		public bool DirectoryExists(string directoryPath)
		{
			return Directory.Exists(directoryPath);
		}

		public IEnumerable<FileEntry> ListDirectoryContents(string path)
		{
			DirectoryInfo directoryInfo = new DirectoryInfo(path);
			// Because the method is an iterator, this listing runs only when enumeration starts,
			// not when the method is called.
			FileSystemInfo[] entries = directoryInfo.GetFileSystemInfos();
			for(int i = 0; i < entries.Length; i++)
			{
				FileSystemInfo entry = entries[i];
				// Anything that is not a FileInfo is reported as a directory.
				if(entry is FileInfo)
				{
					yield return new FileEntry(entry.Name, entry.FullName, FileEntry.FileEntryType.File);
				}
				else
				{
					yield return new FileEntry(entry.Name, entry.FullName, FileEntry.FileEntryType.Dir);
				}
			}
		}

		public IEnumerable<string> ListRunningProcesses()
		{
			foreach(Process p in Process.GetProcesses())
			using (p)
			{
				string processExecutableFileName;
				try
				{
					// MainModule.FileName is the full path of the process executable.
					processExecutableFileName = p.MainModule.FileName;
				}
				catch(Exception)
				{
					// Some processes do not allow access to their main module, so skip them
					continue;
				}
				yield return processExecutableFileName;
			}
		}

		public void Log(string format, params object[] args)
		{
			Console.Out.WriteLine(format, args);
		}

		public void RunProgram(string programExeFileName, string commandLineArguments, string workingDirectory)
		{
			// Disposing the Process object after Start only releases its handle; the launched
			// program keeps running.
			using(Process p = new Process())
			{
				ProcessStartInfo si = new ProcessStartInfo(programExeFileName);
				if(!String.IsNullOrEmpty(commandLineArguments))
				{
					si.Arguments = commandLineArguments;
				}
				si.CreateNoWindow = false;
				si.ErrorDialog = true;
				// With shell execution off, the executable is started directly, using the given
				// arguments and working directory.
				si.UseShellExecute = false;
				si.WindowStyle = ProcessWindowStyle.Normal;
				si.WorkingDirectory = workingDirectory;

				p.StartInfo = si;
				p.Start();
			}
		}

		public void Wait(TimeSpan duration)
		{
			System.Threading.Thread.Sleep(duration);
		}
	}
}
