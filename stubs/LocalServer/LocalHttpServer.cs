// Stand-in for the outside web servers (Overpass API, tile, file and update servers): a small HTTP server on 127.0.0.1 that answers from local data.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml.Linq;

namespace LocalServer
{
    /// <summary>
    /// Answers GET requests: one with a "data" query (an Overpass API request) gets the objects of the OSM file that lie in the
    /// query's bounding box ("south,west,north,east"); any other path gets the file at that path under the root folder.
    /// </summary>
    public sealed class LocalHttpServer : IDisposable
    {
        private static readonly Regex OverpassBbox = new Regex(@"\(\s*(-?[\d.]+)\s*,\s*(-?[\d.]+)\s*,\s*(-?[\d.]+)\s*,\s*(-?[\d.]+)\s*\)");

        private readonly string rootDirectory;
        private readonly string osmFile;
        private readonly TcpListener listener;
        private readonly Thread thread;

        /// <summary>Starts the server on the port of 127.0.0.1 (a free one for 0).</summary>
        public LocalHttpServer(string rootDirectory, string osmFile, int port = 0)
        {
            this.rootDirectory = Path.GetFullPath(rootDirectory);
            this.osmFile = osmFile;
            this.listener = new TcpListener(IPAddress.Loopback, port);
            this.listener.Start();
            this.thread = new Thread(this.Serve) { IsBackground = true };
            this.thread.Start();
        }

        /// <summary>LocalServer.exe &lt;folder&gt; &lt;file.osm&gt; [port]: serves until the process is stopped (Ctrl+C).</summary>
        public static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("Usage: LocalServer.exe <folder> <file.osm> [port (8080)]");
                return 1;
            }

            LocalHttpServer server = new LocalHttpServer(args[0], args[1], args.Length > 2 ? int.Parse(args[2], CultureInfo.InvariantCulture) : 8080);
            Console.WriteLine("Serving {0} and Overpass answers from {1} at {2}", server.rootDirectory, args[1], server.BaseUrl);
            server.thread.Join();
            return 0;
        }

        public string BaseUrl
        {
            get { return string.Format(CultureInfo.InvariantCulture, "http://127.0.0.1:{0}/", ((IPEndPoint)this.listener.LocalEndpoint).Port); }
        }

        public void Dispose()
        {
            this.listener.Stop();
            this.thread.Join();
        }

        private void Serve()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = this.listener.AcceptTcpClient();
                }
                catch (SocketException)
                {
                    return;
                }
                catch (ObjectDisposedException)
                {
                    return;
                }

                using (client)
                using (NetworkStream stream = client.GetStream())
                {
                    try
                    {
                        this.Answer(stream);
                    }
                    catch (IOException)
                    {
                    }
                }
            }
        }

        private void Answer(NetworkStream stream)
        {
            StreamReader reader = new StreamReader(stream, Encoding.ASCII);
            string[] requestLine = (reader.ReadLine() ?? string.Empty).Split(' ');
            while (!string.IsNullOrEmpty(reader.ReadLine()))
            {
            }

            int status = 404;
            byte[] body = Encoding.UTF8.GetBytes("Not Found");
            // Only GET is served here; a POST, which the Overpass API accepts with the query in
            // its body, gets 404.
            if (requestLine.Length == 3 && requestLine[0] == "GET")
            {
                Uri url = new Uri(new Uri(this.BaseUrl), requestLine[1]);
                string data = url.Query.TrimStart('?').Split('&').Where(p => p.StartsWith("data=", StringComparison.Ordinal))
                    .Select(p => Uri.UnescapeDataString(p.Substring(5).Replace('+', ' '))).FirstOrDefault();
                string file = Path.GetFullPath(Path.Combine(this.rootDirectory, Uri.UnescapeDataString(url.AbsolutePath).TrimStart('/')));
                if (data != null)
                {
                    status = 200;
                    body = Encoding.UTF8.GetBytes(this.AnswerOverpass(data).ToString());
                }
                else if (file.StartsWith(this.rootDirectory, StringComparison.Ordinal) && File.Exists(file))
                {
                    status = 200;
                    body = File.ReadAllBytes(file);
                }
            }

            // Every answer is labelled application/octet-stream whatever it holds, and the
            // connection closes after one response. The real servers name the actual content type
            // and keep HTTP/1.1 connections open.
            byte[] head = Encoding.ASCII.GetBytes(string.Format(
                CultureInfo.InvariantCulture,
                "HTTP/1.1 {0} {1}\r\nContent-Type: application/octet-stream\r\nContent-Length: {2}\r\nConnection: close\r\n\r\n",
                status,
                status == 200 ? "OK" : "Not Found",
                body.Length));
            stream.Write(head, 0, head.Length);
            stream.Write(body, 0, body.Length);
        }

        /// <summary>
        /// The nodes in the bounding box, the ways and relations that use them and the other nodes of those ways
        /// (what "(node(bbox);&lt;;&gt;;);out meta;" gives); other parts of the query are not looked at.
        /// </summary>
        private XDocument AnswerOverpass(string query)
        {
            XElement osm = new XElement("osm", new XAttribute("version", "0.6"), new XAttribute("generator", "LocalServer"));
            Match bbox = OverpassBbox.Match(query);
            if (!bbox.Success)
            {
                osm.Add(new XElement("remark", "runtime error: the query has no bounding box; this server only cuts bounding boxes from its OSM file"));
                return new XDocument(osm);
            }

            Func<int, double> part = i => double.Parse(bbox.Groups[i].Value, CultureInfo.InvariantCulture);
            Func<XElement, string, double> number = (e, name) => double.Parse(e.Attribute(name).Value, CultureInfo.InvariantCulture);
            XElement source = XDocument.Load(this.osmFile).Root;
            HashSet<string> nodeIds = new HashSet<string>(source.Elements("node")
                .Where(n => number(n, "lat") >= part(1) && number(n, "lon") >= part(2) && number(n, "lat") <= part(3) && number(n, "lon") <= part(4))
                .Select(n => n.Attribute("id").Value));
            List<XElement> ways = source.Elements("way").Where(w => w.Elements("nd").Any(nd => nodeIds.Contains(nd.Attribute("ref").Value))).ToList();
            HashSet<string> wayIds = new HashSet<string>(ways.Select(w => w.Attribute("id").Value));
            List<XElement> relations = source.Elements("relation").Where(r => r.Elements("member").Any(m =>
                (m.Attribute("type").Value == "node" && nodeIds.Contains(m.Attribute("ref").Value))
                || (m.Attribute("type").Value == "way" && wayIds.Contains(m.Attribute("ref").Value)))).ToList();
            // Only the nodes of matched ways are added here. The Overpass API's > step also adds
            // the nodes and ways that are members of matched relations, and the nodes of those
            // ways.
            nodeIds.UnionWith(ways.SelectMany(w => w.Elements("nd")).Select(nd => nd.Attribute("ref").Value));

            osm.Add(new XElement("note", "The data included in this document is from " + Path.GetFileName(this.osmFile) + "."));
            // Elements are copied exactly as they stand in the file, whatever output mode the
            // query asks for, whereas Overpass leaves out metadata unless the query says out meta.
            osm.Add(source.Elements("node").Where(n => nodeIds.Contains(n.Attribute("id").Value)));
            osm.Add(ways);
            osm.Add(relations);
            return new XDocument(osm);
        }
    }
}
