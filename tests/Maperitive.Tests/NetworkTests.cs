/*
 * Runs Maperitive.Console scripts whose network commands talk only to servers on the loopback
 * address. One is a pyftpdlib process that FtpServer starts; the other is the LocalHttpServer that
 * Serve sets up over a run folder holding a red tile and a copy of sample.osm, after emptying the
 * tile cache. Each test opens a run and then its server in nested using blocks, so the server is
 * disposed before the run. set-setting lines persist in the console's settings store, so the class
 * snapshots that store when xUnit creates it for a test. Dispose then writes the snapshot back, or
 * deletes the store, after the test.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using LocalServer;
using Xunit;

namespace Maperitive.Tests
{
    /// <summary>
    /// A pyftpdlib FTP server (Debian's python3-pyftpdlib) on a free port of 127.0.0.1 with the user "u", password "p".
    /// </summary>
    internal sealed class FtpServer : IDisposable
    {
        /// <summary>
        /// The Python side reads its listening port, served folder and connection limit from
        /// argv[1], argv[2] and argv[3], in the order the constructor joins them. stderr goes to
        /// the null device, so the server's log output is dropped.
        /// </summary>
        private const string Script = "import os, sys\nsys.stderr = open(os.devnull, 'w')\n"
            + "from pyftpdlib.authorizers import DummyAuthorizer\nfrom pyftpdlib.handlers import FTPHandler\nfrom pyftpdlib.servers import FTPServer\n"
            + "authorizer = DummyAuthorizer()\nauthorizer.add_user('u', 'p', sys.argv[2], perm='elradfmw')\nFTPHandler.authorizer = authorizer\n"
            + "server = FTPServer(('127.0.0.1', int(sys.argv[1])), FTPHandler)\nserver.max_cons = int(sys.argv[3])\nserver.serve_forever()\n";

        private readonly Process process;

        /// <summary>Serves <paramref name="run"/>'s folder "ftp"; the listening socket counts in <paramref name="maxConnections"/>.</summary>
        public FtpServer(ConsoleRun run, int maxConnections)
        {
            // Binding to port 0 lets the operating system pick a free port. The listener is
            // stopped at once so the Python server can bind that same port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            this.Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Directory.CreateDirectory(run.PathOf("ftp"));
            File.WriteAllText(run.PathOf("ftpd.py"), Script);
            // UseShellExecute = false starts python3 directly, with the script path, port, folder
            // and limit as its arguments.
            this.process = Process.Start(new ProcessStartInfo("/usr/bin/python3", string.Join(" ", run.PathOf("ftpd.py"), this.Port, run.PathOf("ftp"), maxConnections)) { UseShellExecute = false });
            // Waits for the server to listen by connecting to it. Each refused attempt sleeps 100
            // ms. Once i reaches 100 the exception filter no longer matches, so after about 101
            // tries (roughly 10 seconds) the SocketException escapes and the test fails.
            for (int i = 0; ; i++)
            {
                try
                {
                    // The probe connection is closed at once, and the constructor returns as soon
                    // as one connect succeeds.
                    using (new TcpClient("127.0.0.1", this.Port))
                    {
                        return;
                    }
                }
                catch (SocketException) when (i < 100)
                {
                    System.Threading.Thread.Sleep(100);
                }
            }
        }

        public int Port { get; private set; }

        /// <summary>
        /// Builds an ftp-upload script line for this server with host, port and user fixed. The
        /// caller adds pwd and any files, remote-dir or parallel arguments.
        /// </summary>
        public string Upload(string arguments)
        {
            return "ftp-upload host=127.0.0.1 port=" + this.Port + " user=u " + arguments;
        }

        /// <summary>
        /// Kills the Python server and waits for it to exit, so the process has ended before the
        /// enclosing ConsoleRun is disposed.
        /// </summary>
        public void Dispose()
        {
            this.process.Kill();
            this.process.WaitForExit();
            this.process.Dispose();
        }
    }

    /// <summary>
    /// The network commands run from a script by Maperitive.Console against the local HTTP server (serving the run's folder "www"
    /// and cutting Overpass answers from sample.osm) and a local FTP server.
    /// </summary>
    public class NetworkTests : IDisposable
    {
        /// <summary>
        /// The console's tile disk cache. Serve empties it so each web-map test downloads from its
        /// own server, and the clear-cache test checks a file under it.
        /// </summary>
        private static readonly string TilesCache = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Cache", "Tiles");
        private static readonly string SettingsStore = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UserSettings", "store-console.dat");
        /// <summary>
        /// Snapshot taken per test, since xUnit constructs the class for each test; null means the
        /// store did not exist.
        /// </summary>
        private readonly string settings = File.Exists(SettingsStore) ? File.ReadAllText(SettingsStore) : null;

        /// <summary>Puts back the user settings the tests' set-setting lines changed (the console keeps them in its store).</summary>
        public void Dispose()
        {
            // A store that did not exist before the test is deleted again rather than left holding
            // the test's settings.
            if (this.settings != null)
            {
                File.WriteAllText(SettingsStore, this.settings);
            }
            else
            {
                File.Delete(SettingsStore);
            }
        }

        /// <summary>
        /// Prepares the folder www with tile mapnik/2/2/1 as a solid red 256×256 PNG, the only tile
        /// there, and a copy of sample.osm for download-file. Tiles cached by an earlier test are
        /// deleted, so the web map must fetch this tile from the server.
        /// </summary>
        private static LocalHttpServer Serve(ConsoleRun run)
        {
            Directory.CreateDirectory(run.PathOf("www/tiles/mapnik/2/2"));
            File.Copy(run.PathOf("sample.osm"), run.PathOf("www/sample.osm"));
            using (var tile = new Bitmap(256, 256))
            using (var graphics = Graphics.FromImage(tile))
            {
                graphics.Clear(Color.Red);
                tile.Save(run.PathOf("www/tiles/mapnik/2/2/1.png"), ImageFormat.Png);
            }

            if (Directory.Exists(TilesCache))
            {
                Directory.Delete(TilesCache, true);
            }

            return new LocalHttpServer(run.PathOf("www"), run.PathOf("sample.osm"));
        }

        [Fact]
        public void DownloadOsmOverpassLoadsTheDataInTheBounds()
        {
            using (var run = MapRun.New())
            using (var server = Serve(run))
            {
                // The bounds are given as west,south,east,north.
                run.Map("download-osm-overpass bounds=15.0,46.0,15.0035,46.0035 service-url=" + server.BaseUrl + "api/interpreter", "list-sources", "dump-pos", "find amenity=cafe", "find landuse=forest");
                // The request carries the bounds in Overpass order south,west,north,east. For
                // example, 15.0,46.0,15.0035,46.0035 becomes node(46,15,46.0035,15.0035), with
                // commas and semicolons URL-encoded as %2C and %3B.
                Assert.Contains("Sending a request to the server ('" + server.BaseUrl + "api/interpreter?data=(node(46%2C15%2C46.0035%2C15.0035)%3B<%3B>%3B)%3Bout meta%3B')", run.Output);
                Assert.Contains("Server reported: 'The data included in this document is from sample.osm.'", run.Output);
                Assert.Contains("> list-sources\n   1: OSM data\n", run.Output);
                Assert.Contains("lon=15.002, lat=46.002", run.Output);
                // Two cafés of sample.osm lie in these bounds and no forest does.
                Assert.Contains("Found 2 points", run.Output);
                Assert.Contains("Nothing found.", run.Output);
            }
        }

        [Fact]
        public void DownloadOsmOverpassTakesTheSettingsAndStopsOnAServerRuntimeError()
        {
            using (var run = MapRun.New())
            using (var server = Serve(run))
            {
                // These settings replace the service-url argument and the default query. They
                // persist in the store, which Dispose restores.
                run.Map(
                    "set-setting name=user.overpass.url value=" + server.BaseUrl + "api/interpreter", "set-setting name=user.overpass.query value=\"node;out;\"",
                    "download-osm-overpass bounds=15.0,46.0,15.01,46.01", "list-sources");
                // The query from the setting is sent as it is, with no bounding box added, so the
                // local server answers with a runtime error and nothing is loaded.
                Assert.Contains("('" + server.BaseUrl + "api/interpreter?data=node%3Bout%3B')", run.Output);
                Assert.Contains("Server reported: 'runtime error: the query has no bounding box", run.Output);
                Assert.Contains("The map is empty", run.Output);
            }
        }

        [Fact]
        public void DownloadOsmNeedsARulesetAndAServerAndSaysXapiIsNotSupported()
        {
            // A plain ConsoleRun has no ruleset loaded, so both download commands fail with the
            // ruleset error.
            using (var run = new ConsoleRun())
            {
                run.Script("download-osm-overpass bounds=15.0,46.0,15.01,46.01");
                Assert.Contains("Script execution error (line 1): You have not loaded any rulesets.", run.Output);
                run.Script("download-osm bounds=15.0,46.0,15.01,46.01");
                Assert.Contains("Script execution error (line 1): You have not loaded any rulesets.", run.Output);
                run.Script("use-ruleset alias=default", "download-osm-overpass bounds=15.0,46.0,15.01,46.01 service-url=http://127.0.0.1:1/api/interpreter");
                Assert.Contains("Script execution error (line 2): Could not download the OSM data: ", run.Output);
                run.Script("use-ruleset alias=default", "download-osm bounds=15.0,46.0,15.01,46.01 xapi-url=http://127.0.0.1:1/api/0.6/*");
                // download-osm with an XAPI URL ends in NotSupportedException, and the failed
                // script leaves exit code 1.
                Assert.Contains("System.NotSupportedException", run.Output);
                Assert.Equal(1, run.ExitCode);
            }
        }

        [Fact]
        public void DownloadFileSavesTheUrlIntoAFileAndTheFileList()
        {
            using (var run = MapRun.New())
            using (var server = Serve(run))
            {
                Directory.CreateDirectory(run.PathOf("sub"));
                // After use-script-dir and change-dir sub, relative names resolve in sub. A
                // download without file= is saved there under the URL's file name, and timeout=5
                // is accepted together with file=.
                run.Script(
                    "use-script-dir", "change-dir sub", "download-file url=" + server.BaseUrl + "sample.osm",
                    "download-file url=" + server.BaseUrl + "sample.osm file=copy.osm timeout=5", "save-file-list file=list.txt",
                    "download-file url=" + server.BaseUrl + "missing.osm");
                Assert.Equal(File.ReadAllBytes(run.PathOf("sample.osm")), File.ReadAllBytes(run.PathOf("sub/sample.osm")));
                Assert.Equal(File.ReadAllBytes(run.PathOf("sample.osm")), File.ReadAllBytes(run.PathOf("sub/copy.osm")));
                // The saved file list holds only copy.osm, the file of the latest download before
                // save-file-list.
                Assert.Equal(new[] { run.PathOf("sub/copy.osm") }, File.ReadAllLines(run.PathOf("sub/list.txt")));
                // sample.osm is about 1.3 KB. missing.osm has no file under www, so the local
                // server answers 404.
                Assert.Contains("Downloaded 1.3 KB", run.Output);
                Assert.Contains("The remote server returned an error: (404) Not Found.", run.Output);
            }
        }

        [Fact]
        public void AddWebMapDrawsTheProvidersTiles()
        {
            using (var run = MapRun.New())
            using (var server = Serve(run))
            {
                run.Map(
                    "set-setting name=webmaps.tiles-url value=" + server.BaseUrl + "tiles/{provider}/{z}/{x}/{y}.png", "add-web-map intensity=0.5", "list-sources",
                    "move-pos x=0 y=0 zoom=2", "export-bitmap file=web.png", "add-web-map provider=nonesuch");
                Assert.Contains("> list-sources\n   1: web map 'mapnik'\n", run.Output);
                // One sampled pixel is expected inside the red tile drawn at intensity 0.5, the
                // other on the plain background.
                MapScript.AssertColor("#F87774", run.PathOf("web.png"), 600, 400);
                MapScript.AssertColor("#F1EEE8", run.PathOf("web.png"), 300, 700);
                Assert.Contains("Web map 'nonesuch' does not exist. The following web maps are supported: mapnik, cyclosm, opentopomap", run.Output);
            }
        }

        [Fact]
        public void ClearCacheDropsTheDownloadedTilesOfTheShownWebMaps()
        {
            // The tile cache mirrors the provider/z/x/y layout, with a .tile extension.
            string cachedTile = Path.Combine(TilesCache, "mapnik", "2", "2", "1.tile");
            using (var run = MapRun.New())
            using (var server = Serve(run))
            {
                string tilesUrl = "set-setting name=webmaps.tiles-url value=" + server.BaseUrl + "tiles/{provider}/{z}/{x}/{y}.png";
                // The first run downloads and caches the red tile. The second run sets the same
                // tiles URL and web map before clear-cache webmap=true removes that tile from
                // disk.
                run.Map(tilesUrl, "add-web-map", "move-pos x=0 y=0 zoom=2", "export-bitmap file=web.png");
                Assert.True(File.Exists(cachedTile));
                run.Map(tilesUrl, "add-web-map", "clear-cache webmap=true");
                Assert.Contains("Clearing web map disk cache...", run.Output);
                Assert.False(File.Exists(cachedTile));
            }
        }

        [Fact]
        public void FtpUploadSendsTheFilesToTheServer()
        {
            // A limit of 100 connections leaves room for parallel=2.
            using (var run = new ConsoleRun())
            using (var ftp = new FtpServer(run, 100))
            {
                Directory.CreateDirectory(run.PathOf("sub"));
                File.WriteAllText(run.PathOf("a.txt"), "a");
                File.WriteAllText(run.PathOf("sub/b.txt"), "b");
                // Files given by absolute path keep their path below the script folder under
                // remote-dir, so sub/b.txt goes to /up/sub/b.txt. The last upload names no files
                // and takes the file the script wrote, the exported history, which lands at
                // sub/history.txt on the server.
                run.Script(
                    "use-script-dir", ftp.Upload("pwd=p files=" + run.PathOf("a.txt") + ";" + run.PathOf("sub/b.txt") + " remote-dir=up parallel=2"),
                    "export-command-history file=sub/history.txt", ftp.Upload("pwd=p"));
                Assert.Equal("a", File.ReadAllText(run.PathOf("ftp/up/a.txt")));
                Assert.Equal("b", File.ReadAllText(run.PathOf("ftp/up/sub/b.txt")));
                Assert.True(File.Exists(run.PathOf("ftp/sub/history.txt")));
                Assert.Contains("Ensuring remote directory /up/sub exists", run.Output);
                Assert.Contains("Uploaded 2 files", run.Output);
            }
        }

        [Fact]
        public void FtpUploadTakesNamesAndWildcardsInTheCurrentFolder()
        {
            using (var run = new ConsoleRun())
            using (var ftp = new FtpServer(run, 100))
            {
                Directory.CreateDirectory(run.PathOf("up"));
                File.WriteAllText(run.PathOf("up/a.txt"), "a");
                File.WriteAllText(run.PathOf("up/b.txt"), "b");
                // With change-dir up, names and wildcards resolve in up and remote paths are
                // relative to it. So a.txt lands at the server root, and *.txt goes under all.
                run.Script("use-script-dir", "change-dir up", ftp.Upload("pwd=p files=a.txt"), ftp.Upload("pwd=p files=*.txt remote-dir=all"));
                Assert.Equal("a", File.ReadAllText(run.PathOf("ftp/a.txt")));
                Assert.Equal("b", File.ReadAllText(run.PathOf("ftp/all/b.txt")));
            }
        }

        [Fact]
        public void FtpUploadRetriesABusyServerAndStopsOnOtherErrors()
        {
            // With the listening socket counted in the limit of 2, one held client connection
            // leaves the server busy.
            using (var run = new ConsoleRun())
            using (var ftp = new FtpServer(run, 2))
            {
                File.WriteAllText(run.PathOf("a.txt"), "a");
                // The script wrote no files and names none, so the upload has nothing to send.
                run.Script(ftp.Upload("pwd=p"));
                Assert.Contains("Nothing to upload", run.Output);

                // Reading the greeting line makes sure the server has accepted the held connection
                // before the script starts. A task closes it after 3 seconds so a later retry of
                // the upload can get in.
                using (var holder = new TcpClient("127.0.0.1", ftp.Port))
                {
                    new StreamReader(holder.GetStream()).ReadLine();
                    Task.Delay(3000).ContinueWith(t => holder.Close());
                    run.Script("use-script-dir", ftp.Upload("pwd=p files=" + run.PathOf("a.txt")));
                }

                // The busy server makes the upload retry, and it succeeds once the held connection
                // is gone.
                Assert.Contains("Retrying...", run.Output);
                Assert.Contains("Uploaded 1 files", run.Output);
                Assert.True(File.Exists(run.PathOf("ftp/a.txt")));

                // A wrong password is not retried: the 530 reply stops the script with exit code
                // 1.
                run.Script("use-script-dir", ftp.Upload("pwd=wrong files=" + run.PathOf("a.txt")));
                Assert.Contains("(530) 530 Authentication failed.", run.Output);
                Assert.Equal(1, run.ExitCode);
            }
        }
    }
}
