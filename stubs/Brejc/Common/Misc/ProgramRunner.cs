// Stand-in for the missing Brejc.Common library: starts outside programs and opens documents or web pages.
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;

namespace Brejc.Common.Misc
{
    public interface IProgramRunner
    {
        /// <summary>Opens a document, folder or URL with the program the system uses for it.</summary>
        void Launch(string target);

        /// <summary>Starts the program and returns without waiting for it.</summary>
        void RunProgram(string programPath, string arguments, string workingDirectory);

        /// <summary>Runs the program, passes its output lines on and returns its exit code (-1 when it times out).</summary>
        int RunProgram(
            string programPath,
            string arguments,
            string workingDirectory,
            TimeSpan timeout,
            DataReceivedEventHandler outputDataReceived,
            DataReceivedEventHandler errorDataReceived);

        void StartProgram(string programPath, string arguments, string workingDirectory);
    }

    /// <summary>On Unix, <see cref="Launch"/> hands the target to <c>xdg-open</c>; on Windows to the shell.</summary>
    public class ProgramRunner : IProgramRunner
    {
        public void Launch(string target)
        {
            var startInfo = IsUnix
                ? new ProcessStartInfo("xdg-open", Quote(target)) { UseShellExecute = false }
                : new ProcessStartInfo(target) { UseShellExecute = true };
            Start(startInfo).Dispose();
        }

        public void RunProgram(string programPath, string arguments, string workingDirectory)
        {
            this.StartProgram(programPath, arguments, workingDirectory);
        }

        public int RunProgram(
            string programPath,
            string arguments,
            string workingDirectory,
            TimeSpan timeout,
            DataReceivedEventHandler outputDataReceived,
            DataReceivedEventHandler errorDataReceived)
        {
            var startInfo = CreateStartInfo(programPath, arguments, workingDirectory);
            startInfo.RedirectStandardOutput = true;
            startInfo.RedirectStandardError = true;
            using (var process = new Process { StartInfo = startInfo })
            {
                if (outputDataReceived != null)
                {
                    process.OutputDataReceived += outputDataReceived;
                }

                if (errorDataReceived != null)
                {
                    process.ErrorDataReceived += errorDataReceived;
                }

                try
                {
                    process.Start();
                }
                catch (Win32Exception ex)
                {
                    throw new ProgramRunnerException("Could not start " + programPath, ex);
                }

                process.BeginOutputReadLine();
                process.BeginErrorReadLine();
                if (!process.WaitForExit((int)timeout.TotalMilliseconds))
                {
                    process.Kill();
                    return -1;
                }

                process.WaitForExit();
                return process.ExitCode;
            }
        }

        public void StartProgram(string programPath, string arguments, string workingDirectory)
        {
            Start(CreateStartInfo(programPath, arguments, workingDirectory)).Dispose();
        }

        private static bool IsUnix
        {
            get { return Environment.OSVersion.Platform == PlatformID.Unix || Environment.OSVersion.Platform == PlatformID.MacOSX; }
        }

        private static ProcessStartInfo CreateStartInfo(string programPath, string arguments, string workingDirectory)
        {
            return new ProcessStartInfo(programPath, arguments ?? string.Empty)
            {
                UseShellExecute = false,
                WorkingDirectory = string.IsNullOrEmpty(workingDirectory) ? Directory.GetCurrentDirectory() : workingDirectory,
            };
        }

        private static Process Start(ProcessStartInfo startInfo)
        {
            try
            {
                return Process.Start(startInfo);
            }
            catch (Win32Exception ex)
            {
                throw new ProgramRunnerException("Could not start " + startInfo.FileName, ex);
            }
            catch (FileNotFoundException ex)
            {
                throw new ProgramRunnerException("Could not start " + startInfo.FileName, ex);
            }
        }

        private static string Quote(string text)
        {
            return "\"" + text.Replace("\"", "\\\"") + "\"";
        }
    }

    public class ProgramRunnerException : Exception
    {
        public ProgramRunnerException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
