// Stand-in for the missing Karta renderer: the highest zoom level tiles may be generated for (user setting "max-zoom", default 19).
using Brejc.Common.Props;

namespace Karta.Services.Tiling
{
    public static class TilingUserSettings
    {
        public const string MaxZoomSettingId = "max-zoom";

        public static double MaxZoom(this IUserSettings userSettings)
        {
            return userSettings.Get2<double>(MaxZoomSettingId, 19);
        }
    }
}
