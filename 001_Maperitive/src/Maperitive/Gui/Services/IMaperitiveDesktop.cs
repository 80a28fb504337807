/*
 * Desktop that also consumes user settings and can activate the map panel.
 */
using Deska.Mvp;
using Brejc.Common.Props;

namespace Maperitive.Gui.Services
{
    public interface IMaperitiveDesktop : IDesktop, IUserSettingsConsumer
    {
        void ActivateMapPanel();
    }
}
