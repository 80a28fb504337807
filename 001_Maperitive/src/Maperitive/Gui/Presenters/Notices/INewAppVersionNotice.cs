/*
 * Disposable notice that holds a settable AppVersionInfo for the version it concerns.
 */
using System;
using Maperitive.Gui.Views.Notices;
using Maperitive.Services;

namespace Maperitive.Gui.Presenters.Notices
{
    public interface INewAppVersionNotice : INotice, IDisposable
    {
        AppVersionInfo VersionInfo
        {
            get;
            set;
        }        
    }
}
