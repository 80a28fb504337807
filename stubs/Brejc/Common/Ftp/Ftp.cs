// Stand-in for the missing Brejc.Common library: an FTP upload session (System.Net FtpWebRequest) and its factory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using Brejc.Common.Misc;

namespace Brejc.Common.Ftp
{
    public class FtpConnectionData
    {
        public string Host { get; set; }

        public int Port { get; set; }

        public NetworkCredential Credentials { get; set; }
    }

    public interface IFtpSession
    {
        void BeginSession(FtpConnectionData connectionData);

        /// <summary>
        /// Creates the folders of the remote file that are not in <paramref name="createdDirectories"/> yet
        /// (calling <paramref name="beforeDirectoryCreated"/> for each) and adds them there.
        /// </summary>
        void EnsurePathExists(string remoteFile, ISet<string> createdDirectories, Action<string> beforeDirectoryCreated);

        void UploadFile(string localFile, string remoteFile);

        void EndSession();
    }

    public interface IFtpSessionFactory : IFactory
    {
        IFtpSession CreateSession();
    }

    public class FtpSession : IFtpSession
    {
        private FtpConnectionData connectionData;

        public void BeginSession(FtpConnectionData connectionData)
        {
            this.connectionData = connectionData;
        }

        public void EnsurePathExists(string remoteFile, ISet<string> createdDirectories, Action<string> beforeDirectoryCreated)
        {
            string[] parts = remoteFile.Trim('/').Split('/');
            string directory = string.Empty;
            for (int i = 0; i < parts.Length - 1; i++)
            {
                directory = directory + "/" + parts[i];
                if (parts[i].Length == 0 || createdDirectories.Contains(directory))
                {
                    continue;
                }

                beforeDirectoryCreated(directory);
                try
                {
                    this.Execute(directory, WebRequestMethods.Ftp.MakeDirectory, null);
                }
                catch (FtpException ex)
                {
                    // 550: the folder is there already
                    if (ex.StatusCode != (int)FtpStatusCode.ActionNotTakenFileUnavailable)
                    {
                        throw;
                    }
                }

                createdDirectories.Add(directory);
            }
        }

        public void UploadFile(string localFile, string remoteFile)
        {
            this.Execute(remoteFile, WebRequestMethods.Ftp.UploadFile, localFile);
        }

        public void EndSession()
        {
            this.connectionData = null;
        }

        private void Execute(string remotePath, string method, string localFileToUpload)
        {
            var uri = new UriBuilder("ftp", this.connectionData.Host, this.connectionData.Port, remotePath.StartsWith("/", StringComparison.Ordinal) ? remotePath : "/" + remotePath).Uri;
            var request = (FtpWebRequest)WebRequest.Create(uri);
            request.Method = method;
            request.Credentials = this.connectionData.Credentials;
            request.UseBinary = true;
            request.UsePassive = true;
            try
            {
                if (localFileToUpload != null)
                {
                    using (Stream source = File.OpenRead(localFileToUpload))
                    using (Stream target = request.GetRequestStream())
                    {
                        source.CopyTo(target);
                    }
                }

                using (request.GetResponse())
                {
                }
            }
            catch (WebException ex)
            {
                var response = ex.Response as FtpWebResponse;
                if (response == null)
                {
                    throw new FtpException(ex.Message, 0, ex);
                }

                throw new FtpException(ex.Message, (int)response.StatusCode, ex);
            }
        }
    }

    /// <summary>An FTP failure; the FTP reply code is also the exception's I/O error code.</summary>
    public class FtpException : IOException
    {
        public FtpException(string message, int statusCode, Exception innerException)
            : base(message, innerException)
        {
            this.HResult = statusCode;
        }

        public int StatusCode
        {
            get { return this.HResult; }
        }
    }
}
