// Stand-in for the missing Brejc.Common library: facts about the running program (folder, version, runtime, memory).
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace Brejc.Common.FileSystem
{
    public interface IApplicationInfo
    {
        /// <summary>The folder of the entry assembly.</summary>
        string AppRootDirectory { get; }

        Version AppVersion { get; }

        string AppVersionString { get; }

        bool IsMono { get; }

        bool Is64Bit { get; }

        long MemoryUsed { get; }

        long GCTotalMemory { get; }

        string GetAppDirectoryPath(string relativePath);
    }

    public class ApplicationInfo : IApplicationInfo
    {
        public static string MonoVersionStatic
        {
            get
            {
                Type monoRuntime = Type.GetType("Mono.Runtime");
                if (monoRuntime == null)
                {
                    return null;
                }

                MethodInfo displayName = monoRuntime.GetMethod("GetDisplayName", BindingFlags.NonPublic | BindingFlags.Static);
                return displayName != null ? (string)displayName.Invoke(null, null) : "unknown";
            }
        }

        public string AppRootDirectory
        {
            get
            {
                Assembly entry = Assembly.GetEntryAssembly();
                return entry != null
                    ? Path.GetDirectoryName(Path.GetFullPath(entry.Location))
                    : AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar);
            }
        }

        public Version AppVersion
        {
            get
            {
                Assembly entry = Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly();
                return entry.GetName().Version;
            }
        }

        public string AppVersionString
        {
            get { return this.AppVersion.ToString(); }
        }

        public bool IsMono
        {
            get { return Type.GetType("Mono.Runtime") != null; }
        }

        public bool Is64Bit
        {
            get { return Environment.Is64BitProcess; }
        }

        public long MemoryUsed
        {
            get
            {
                using (Process process = Process.GetCurrentProcess())
                {
                    return process.WorkingSet64;
                }
            }
        }

        public long GCTotalMemory
        {
            get { return GC.GetTotalMemory(false); }
        }

        public string GetAppDirectoryPath(string relativePath)
        {
            return Path.Combine(this.AppRootDirectory, relativePath);
        }
    }
}
