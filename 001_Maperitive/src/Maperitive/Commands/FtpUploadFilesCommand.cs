/*
 * Uploads every file in a file set to an FTP server. Each file is placed under the remote
 * directory at its path relative to a base directory. Execute sets the base directory and hands
 * off to ExecuteTask, which builds the connection data and runs ParallelWrapper.ForEach. For each
 * worker, the init delegate creates and begins a session, the body reuses that session for each
 * file, and the final delegate ends and destroys it. Workers share the set of remote directories
 * already ensured and the progress counters, and both are accessed only under locks. An upload
 * that fails with FTP code 421 is tried up to six times in all, two seconds apart.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using System.Diagnostics.CodeAnalysis;
using Brejc.Common.Commands;
using Brejc.Common.FileSystem;
using Brejc.Common.Tasks;
using System.Diagnostics;
using System.Threading;
using Brejc.Misc;
using Brejc.Common.Ftp;
using Brejc.Common.Misc;
using Brejc.Common;

namespace Maperitive.Commands
{
    [UserCommand(Alias = CommandAlias, Description = "FTP uploads files", HelpLink = "FtpUpload")]
    public class FtpUploadFilesCommand : CommandTaskBase
    {
        public const string CommandAlias = "ftp-upload";
        private readonly CommandShellContext commandShellContext;
        private readonly IFtpSessionFactory ftpSessionFactory;
        /// <summary>
        /// Empty by default, so Path.Combine leaves each relative path unchanged.
        /// </summary>
        private string remoteDirectory = String.Empty;

        public FtpUploadFilesCommand(CommandShellContext commandShellContext, IFtpSessionFactory ftpSessionFactory)
        {
            this.commandShellContext = commandShellContext;
            this.ftpSessionFactory = ftpSessionFactory;
            // The default port is 21, and the port argument overrides it after construction.
            this.Port = 21;
        }

        public override string Title
        {
            get { return "Uploading Files"; }
        }

        [UserCommandArgument(Name = "host", Description = "FTP host", Optional = false)]
        public string Host { get; set; }

        [UserCommandArgument(Name = "port", Description = "FTP port (the default is 21)", Optional = true)]
        public int Port { get; set; }

        [UserCommandArgument(Name = "user", Description = "FTP username")]
        public string UserName { get; set; }

        /// <summary>
        /// Has no command argument attribute, so it can only be set from code. When it is null or
        /// empty, the credentials are built without a domain.
        /// </summary>
        public string Domain { get; set; }

        [UserCommandArgument(Name = "pwd", Description = "FTP user password")]
        public string Password { get; set; }

        [UserCommandArgument(Name = "remote-dir", Description = "destination root directory on the FTP server where the files should be uploaded", Optional = true)]
        public string RemoteDirectory
        {
            get { return remoteDirectory; }
            set { remoteDirectory = value; }
        }

        [UserCommandArgument(Name = "base-dir", Description = "base local directory to use when uploading files", Optional = true)]
        public string BaseDir { get; set; }

        [UserCommandArgument(Name = "files", Description = "files to upload")]
        [SuppressMessage("Microsoft.Design", "CA1002:DoNotExposeGenericLists")]
        [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly")]
        public FileSet Files { get; set; }

        /// <summary>
        /// Null means one connection, through the ?? 1 below.
        /// </summary>
        [UserCommandArgument(Name = "parallel", Description = "How many parallel connections to use (the default is 1 connection)")]
        public int? ParallelConnections { get; set; }

        public override bool RequiresUserInput()
        {
            return false;
        }

        public override void Execute(ITaskExecutionContext context)
        {
            // Stops before any connection is opened. It also keeps totalFiles from being zero in
            // the percentage division further on.
            if (Files.Files.Count == 0)
            {
                context.Write("Nothing to upload");
                return;
            }

            // A base-dir argument takes precedence and is resolved against the shell's current
            // directory. Otherwise an existing base directory on the file set is kept, and the
            // current directory is used only when the file set has none.
            if (BaseDir != null)
            {
                Files.BaseDir = commandShellContext.ConvertToFullPath(BaseDir);
            }
            else if (Files.BaseDir == null)
            {
                Files.BaseDir = commandShellContext.CurrentDirectory;
            }

            ExecuteTaskInlineOrOutline(context);
        }

        public override void ExecuteTask(ITaskExecutionContext context)
        {
            context.Write("Uploading {0} files to FTP server {1}:{2}/{3}...", Files.Files.Count, Host, Port, RemoteDirectory);
            var ftpConnectionData = new FtpConnectionData();
            ftpConnectionData.Host = Host;
            ftpConnectionData.Port = Port;
            if (String.IsNullOrEmpty(Domain))
            {
                ftpConnectionData.Credentials = new NetworkCredential(UserName, Password);
            }
            else
            {
                ftpConnectionData.Credentials = new NetworkCredential(UserName, Password, Domain);
            }

            Files.SortFiles();
            // Passed to every EnsurePathExists call so that all workers share one record of remote
            // directories. It is guarded by locking on itself.
            var createdDirectories = new HashSet<String>();
            var po = new ParallelOptions();
            po.MaxDegreeOfParallelism = this.ParallelConnections ?? 1;

            int uploadedFilesCount = 0;
            int totalFiles = Files.Files.Count;
            int filesToGoCount = totalFiles;
            int lastPercentage = 0;

            var uploadTimer = new Stopwatch();
            uploadTimer.Start();
            // Inside the workers, messages and abort checks go through this parallel context
            // rather than through the outer context.
            var parallelContext = context.CreateParallelTaskExecutionContext();

            ParallelWrapper.ForEach(this.Files.Files, po,
                () =>
                {
                    IFtpSession session = ftpSessionFactory.CreateSession();
                    session.BeginSession(ftpConnectionData);
                    return session;
                },
                (file, state, session) =>
                {
                    // On abort, the current file is skipped and the loop state is stopped. The
                    // session is still returned so that the final delegate ends and destroys it.
                    if (parallelContext.ShouldAbort)
                    {
                        if (state != null)
                        {
                            state.Stop();
                        }
                        return session;
                    }
                    String relativePathInPackage;
                    if (this.Files.BaseDir != null)
                    {
                        relativePathInPackage = new PathBuilder(this.Files.BaseDir).DebasePath(file, true).ToString();
                    }
                    else
                    {
                        relativePathInPackage = Path.GetFileName(file);
                    }
                    // The relative path is placed under RemoteDirectory and converted with
                    // ToUnixPath to give the server-side path.
                    String remoteFile = new PathBuilder(Path.Combine(this.RemoteDirectory, relativePathInPackage)).ToUnixPath();
                    // Directory creation is serialized across workers, so two uploads never ensure
                    // the same remote path at the same time.
                    lock (createdDirectories)
                    {
                        session.EnsurePathExists(remoteFile, createdDirectories, x => OnBeforeDirCreated(parallelContext, x));
                    }
                    parallelContext.Write("Uploading file {0} to {1} ({2})", file, remoteFile, Thread.CurrentThread.ManagedThreadId);
                    // Six attempts at most, with index i from 0 to 5.
                    for (int i = 0; i < 6; i++)
                    {
                        try
                        {
                            session.UploadFile(file, remoteFile);
                            // The counters and lastPercentage are shared by all workers and change
                            // only under this lock.
                            lock (this)
                            {
                                uploadedFilesCount += 1;
                                filesToGoCount -= 1;
                                int percentage = uploadedFilesCount * 100 / totalFiles;
                                // Progress is reported only when a new tens bucket is reached.
                                // With 37 files, four uploads give 400/37=10, which is reported.
                                // Seven give 18, the same bucket, so nothing is written. Eight
                                // give 21, which is reported.
                                if (percentage / 10 > lastPercentage / 10)
                                {
                                    lastPercentage = percentage;
                                    // 100% is never reported here, because AfterSuccess writes the
                                    // final total.
                                    if (percentage < 100)
                                    {
                                        // The rate is uploaded files divided by elapsed minutes
                                        // since the timer started.
                                        parallelContext.Write("Uploaded {0}% of files, still have {1} files to upload ({2:N0} files/min).",
                                            percentage, filesToGoCount, uploadedFilesCount / uploadTimer.Elapsed.TotalMinutes);
                                    }
                                }
                            }
                        }
                        catch (FtpException ex)
                        {
                            // Only code 421 on attempts 0 to 4 is retried. Any other error, or a
                            // 421 on the sixth attempt, is rethrown.
                            if (ex.GetIOErrorCode() == 421 && i < 5)
                            {
                                parallelContext.Write("Retrying... ({0})", Thread.CurrentThread.ManagedThreadId);
                                Thread.Sleep(2000);
                                continue;
                            }
                            throw;
                        }
                        // Leaves the retry loop after a successful upload.
                        break;
                    }
                    return session;
                },
                session =>
                {
                    session.EndSession();
                    ftpSessionFactory.Destroy(session);
                }
            );
        }

        private static void OnBeforeDirCreated(ITaskExecutionContext context, String directory)
        {
            context.Write("Ensuring remote directory {0} exists", directory);
        }

        /// <summary>
        /// Reports the size of the whole file set, not the running counter.
        /// </summary>
        public override void AfterSuccess(ITaskExecutionContext context, bool runningInsideScript)
        {
            context.Write("Uploaded {0} files", Files.Files.Count);
            base.AfterSuccess(context, runningInsideScript);
        }
    }
}
