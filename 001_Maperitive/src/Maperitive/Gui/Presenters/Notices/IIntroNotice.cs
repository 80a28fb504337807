// The welcome notice shown on the first start.
namespace Maperitive.Gui.Presenters.Notices
{
    /// <summary>
    /// Adds no members to INotice; it only gives the welcome notice a type of its own.
    /// </summary>
    public interface IIntroNotice : INotice
    {
    }
}
