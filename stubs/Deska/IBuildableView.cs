// Stand-in for the missing Deska framework: a view that builds itself into a given builder (a panel builder).
namespace Deska
{
    public interface IBuildableView
    {
        void Build(object viewBuilder);
    }
}
