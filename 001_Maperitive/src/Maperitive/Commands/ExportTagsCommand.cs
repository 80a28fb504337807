/*
 * Counts how often each distinct OSM tag appears across the nodes, ways and relations of one OSM
 * file layer, and writes the counts to a CSV file sorted by key and then by value. Execute picks
 * the layer, either by the given source index or as an OSM file layer found on the map, and keeps
 * it in the osmLayer field. ExecuteTask reads that field, so Execute must run first. After the
 * file is written, its full path is set on the shared file set scripting parameter.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Brejc.Common;
using Brejc.Common.Commands;
using Brejc.Common.FileSystem;
using Brejc.Common.Tasks;
using Brejc.OsmLibrary;
using Karta;
using Karta.DataSources;
using Karta.MapControlling;
using Karta.Scripting.Parameters;
using System.Diagnostics.CodeAnalysis;

namespace Maperitive.Commands
{
    [UserCommand(Alias = CommandAlias, Description = "exports the OSM tag usage data into a comma-separated text file")]
    public class ExportTagsCommand : CommandTaskBase
    {
        public const string CommandAlias = "export-tags";

        private readonly IMap map;
        private readonly CommandShellContext commandShellContext;
        private readonly IFileSystem fileSystem;
        private readonly FileSetScriptingParameter fileSetScriptingParameter;
        /// <summary>
        /// Relative names are resolved against the shell's current directory in ExecuteTask.
        /// </summary>
        private string fileName = "tags.csv";
        /// <summary>
        /// Null means no index was given, and Execute then searches the map for an OSM file layer
        /// instead.
        /// </summary>
        private int? sourceIndex;
        /// <summary>
        /// Written by Execute and read by ExecuteTask.
        /// </summary>
        private OsmFileLayer osmLayer;

        public ExportTagsCommand(
            IMainMapContext mainMapContext,
            CommandShellContext commandShellContext,
            IFileSystem fileSystem,
            FileSetScriptingParameter fileSetScriptingParameter)
        {
            this.map = mainMapContext.MainMap;
            this.commandShellContext = commandShellContext;
            this.fileSystem = fileSystem;
            this.fileSetScriptingParameter = fileSetScriptingParameter;
        }

        [UserCommandArgument(Name = "file", Description = "file name", Optional = true, Default = true)]
        public string FileName
        {
            get { return fileName; }
            set { fileName = value; }
        }

        [UserCommandArgument(Name = "index", Description = "source index")]
        public int? SourceIndex
        {
            get { return sourceIndex; }
            set { sourceIndex = value; }
        }

        public override string Title
        {
            get { return "Exporting Tags Usage"; }
        }

        public override bool RequiresUserInput()
        {
            return false;
        }

        [SuppressMessage("Microsoft.Performance", "CA1800:DoNotCastUnnecessarily")]
        public override void Execute(ITaskExecutionContext context)
        {
            if (!sourceIndex.HasValue)
            {
                // With no index, any layer matching the OSM file layer predicate is used, and a
                // map without one is a command error.
                IMapDataLayer mapDataLayer = map.FindLayer(x => x is OsmFileLayer);
                if (mapDataLayer == null)
                {
                    throw new CommandExecutionException("No OSM file to export data from");
                }

                osmLayer = (OsmFileLayer)mapDataLayer;
            }
            else
            {
                // An unknown index comes back as KeyNotFoundException and is rethrown as a command
                // error that names the index. The "not an OSM file" exception thrown inside is not
                // caught here.
                try
                {
                    IMapDataLayer mapDataLayer = map.GetUserLayerByIndex(sourceIndex.Value);
                    if (!(mapDataLayer is OsmFileLayer))
                    {
                        throw new CommandExecutionException("The map source is not an OSM file");
                    }
                    osmLayer = (OsmFileLayer)mapDataLayer;
                }
                catch (KeyNotFoundException)
                {
                    throw new CommandExecutionException("There is no map source with an index {0}", sourceIndex);
                }
            }

            // Runs only after a layer has been resolved, so every validation error is raised
            // before the task starts.
            ExecuteTaskInlineOrOutline(context);
        }

        public override void ExecuteTask(ITaskExecutionContext context)
        {
            IInMemoryOsmDataSource osmData = osmLayer.OsmData;
            // This absolute path is the one used for writing, for the progress message and for the
            // file set.
            string fileName = this.commandShellContext.ConvertToFullPath(this.fileName);
            context.Write("Analyzing tag usage...");
            // One entry per distinct Tag, as Tag's own equality compares them.
            var tagsUsage = new Dictionary<Tag, int>();
            foreach (OsmNode node in osmData.Nodes)
            {
                AnalyzeTagsUsage(node, tagsUsage);
            }
            foreach (OsmWay way in osmData.Ways)
            {
                AnalyzeTagsUsage(way, tagsUsage);
            }
            foreach (OsmRelation relation in osmData.Relations)
            {
                AnalyzeTagsUsage(relation, tagsUsage);
            }
            // The dictionary has no defined order, so the pairs are copied into a list and sorted
            // to give the file a repeatable order.
            var tagsUsageList = new List<KeyValuePair<Tag, int>>(tagsUsage);
            tagsUsageList.Sort(SortTags);
            context.Write("Saving tag usage statistics into file {0}...", fileName);
            this.WriteTagUsageToFile(fileName, tagsUsageList);
            this.fileSetScriptingParameter.FileSet.SetFile(fileName);
        }

        /// <summary>
        /// Adds one to a tag's count for each time it occurs. For example, two nodes and one way
        /// that each carry highway=residential give that tag a count of 3. A feature whose Tags is
        /// null adds nothing.
        /// </summary>
        private static void AnalyzeTagsUsage(ITaggedFeature taggedObject, IDictionary<Tag, int> tagsUsage)
        {
            if (taggedObject.Tags == null)
            {
                return;
            }
            for (int i = 0; i < taggedObject.Tags.Length; i++)
            {
                Tag tag = taggedObject.Tags[i];
                if (!tagsUsage.ContainsKey(tag))
                {
                    tagsUsage.Add(tag, 1);
                }
                else
                {
                    tagsUsage[tag] = tagsUsage[tag] + 1;
                }
            }
        }

        /// <summary>
        /// Ordinal, case-insensitive comparison of keys, with ties broken by value. For example,
        /// amenity=cafe comes before highway=primary, which comes before highway=residential.
        /// </summary>
        private static int SortTags(KeyValuePair<Tag, int> a, KeyValuePair<Tag, int> b)
        {
            int keyComparison = String.Compare(a.Key.Key, b.Key.Key, StringComparison.OrdinalIgnoreCase);
            if (keyComparison != 0)
            {
                return keyComparison;
            }
            return String.Compare(a.Key.Value, b.Key.Value, StringComparison.OrdinalIgnoreCase);
        }

        private void WriteTagUsageToFile(string fileName, IEnumerable<KeyValuePair<Tag, int>> tagsUsageList)
        {
            // Creates the target folder first, so a path that points into a new directory can
            // still be opened for writing.
            fileSystem.EnsureDirectoryExists(Path.GetDirectoryName(fileName));
            using (Stream stream = fileSystem.OpenFileToWrite(fileName))
            {
                // Encoding.UTF8 makes StreamWriter write a byte order mark at the start of the
                // file.
                using (var writer = new StreamWriter(stream, Encoding.UTF8))
                {
                    // Header row. Each following row has a quoted key, a quoted value and an
                    // unquoted count.
                    writer.WriteLine("tag name, tag value, count");
                    foreach (KeyValuePair<Tag, int> item in tagsUsageList)
                    {
                        // Double quotes inside a key or value are doubled, CSV style. For example,
                        // the value Joe's "Bar" is written as "Joe's ""Bar""".
                        writer.WriteLine("\"{0}\", \"{1}\", {2}", item.Key.Key.Replace("\"", "\"\""), item.Key.Value.Replace("\"", "\"\""), item.Value);
                    }
                }
            }
        }
    }
}
