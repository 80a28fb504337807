/*
 * Abstracts the file-system, process, console and timing operations ConsoleApp uses, so the update
 * logic can run against a substitute implementation.
 */
using System;
using System.Collections.Generic;

namespace Maperitive.Bootstrapper
{
	public interface IOperatingSystem
	{
		string CurrentDirectory { get; }
		bool IsMono { get; }
		void CopyFile(string sourceFileName, string destFileName);
		void BackupFile(string sourceFileName);
		void CreateDirectory(string directoryPath);
		bool DirectoryExists(string directoryPath);
		IEnumerable<FileEntry> ListDirectoryContents(string path);
		/// <summary>
		/// Returns executable paths that ConsoleApp compares with the target path to decide whether
		/// it is still running.
		/// </summary>
		IEnumerable<string> ListRunningProcesses();
		void Log(string format, params Object[] args);
		void RunProgram(string programExeFileName, string commandLineArguments, string workingDirectory);
		void Wait(TimeSpan duration);
	}
}
