// Stand-in for the missing Brejc.Common library: a document shown in a document view.
namespace Brejc.Common.Documents
{
    public interface IDocument
    {
        string DocumentId { get; }
    }
}
