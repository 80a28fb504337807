// Stand-in for the missing Deska framework: a menu strip that reacts to the first click even when its window is inactive.
using System.Windows.Forms;

namespace Deska.Texo.WinForms.WinFormsEx
{
    public class MenuStripEx : MenuStrip
    {
        private const int WmMouseActivate = 0x21;
        private const int MaActivate = 1;
        private const int MaActivateAndEat = 2;

        protected override void WndProc(ref Message m)
        {
            base.WndProc(ref m);
            if (m.Msg == WmMouseActivate && m.Result == (System.IntPtr)MaActivateAndEat)
            {
                m.Result = (System.IntPtr)MaActivate;
            }
        }
    }
}
