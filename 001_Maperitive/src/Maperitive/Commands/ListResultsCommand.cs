/*
 * Writes every element of the current search results to the command log, one line each, with the
 * feature type, id, sorted tags and, where present, a "length" property. After the list it prints
 * the total of those lengths in metres. The lengths are summed in an instance field as the
 * elements are rendered, so the total depends on RenderElementInfo having run for each element
 * first.
 */
using System.Globalization;
using System.Text;
using Brejc.Common.Commands;
using Brejc.Common.Tasks;
using Brejc.OsmLibrary.Features;

namespace Maperitive.Commands
{
    [UserCommand(Alias = CommandAlias, Description = "dumps search results list in the command log")]
    public class ListResultsCommand : UserCommandBase
    {
        public const string CommandAlias = "list-results";
        private readonly MappingShellContext mappingShellContext;
        /// <summary>
        /// Running sum of each rendered element's "length" property, in the metres the output
        /// labels it with; RenderElementInfo adds to it and Execute prints it.
        /// </summary>
        private double totalLength;

        public ListResultsCommand(MappingShellContext mappingShellContext)
        {
            this.mappingShellContext = mappingShellContext;
        }

        public override void Execute(ITaskExecutionContext context)
        {
            FeatureQueryResults results = this.mappingShellContext.FeatureQueryResults;
            // Null results and an empty feature both count as having nothing to list.
            if (results == null || results.Feature.IsEmpty)
            {
                context.Write("No objects to show");
                return;
            }

            foreach (var element in results.FeatureElements)
            {
                FeatureElementInfo info = element.ElementInfo;
                this.RenderElementInfo(info, context);
            }

            // The total is formatted with N0 under the current culture, so it is rounded to a
            // whole number with group separators.
            context.Write("Total length={0:N0} m", this.totalLength);
        }

        private void RenderElementInfo(FeatureElementInfo info, ITaskExecutionContext context)
        {
            StringBuilder buf = new StringBuilder();
            buf.AppendFormat("{0} (id={1}) (", info.FeatureType, info.Id);
            // sep starts as null, which format strings render as empty, so the first entry gets no
            // leading separator and every later one gets ", ".
            string sep = null;
            foreach (var tag in info.EnumerateTagsSorted())
            {
                // Index {2} puts the separator before each tag while the tag stays as {0} and {1};
                // tags 'a'='b' and 'c'='d' give "'a'='b', 'c'='d'".
                buf.AppendFormat("{2}'{0}'='{1}'", tag.Key, tag.Value, sep);
                sep = ", ";
            }

            // An element with id 5, tag 'a'='b' and length 1234.4 gives "T (id=5) ('a'='b',
            // length=1,234 m)" in an English culture, where T is its feature type; with no tags,
            // the length appears with no leading separator.
            if (info.Properties.ContainsKey("length"))
            {
                // The stored value is unboxed straight to double, so the property has to hold a
                // double.
                var length = (double)info.Properties["length"];
                buf.AppendFormat(CultureInfo.CurrentUICulture, "{1}length={0:N0} m", length, sep);
                sep = ", ";
                this.totalLength += length;
            }

            buf.Append(')');
            context.Write(buf.ToString());
        }
    }
}
