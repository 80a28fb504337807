/*
 * Contracts for objects that load and save their state through IProperties settings or an IClavis
 * store.
 */
using Brejc.Common.Props;
using Maperitive.Services;

namespace Maperitive
{
    public interface ISettingsConsumer
    {
        void LoadSettings(IProperties settings);
        void SaveSettings(IProperties settings);
    }

    public interface IClavisConsumer
    {
        void LoadData(IClavis clavis);
        void SaveData(IClavis clavis);
    }
}
