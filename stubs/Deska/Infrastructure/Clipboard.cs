// Stand-in for the missing Deska framework: the system clipboard.
namespace Deska.Infrastructure
{
    public interface IClipboard
    {
        void SetText(string text);
    }

    public class WinFormsClipboard : IClipboard
    {
        public void SetText(string text)
        {
            System.Windows.Forms.Clipboard.SetText(text);
        }
    }
}
