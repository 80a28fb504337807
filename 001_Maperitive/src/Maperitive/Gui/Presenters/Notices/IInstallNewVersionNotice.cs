/*
 * Disposable notice that carries the name of a file to install.
 */
using System;
using Maperitive.Gui.Views.Notices;

namespace Maperitive.Gui.Presenters.Notices
{
    public interface IInstallNewVersionNotice : INotice, IDisposable
    {
        string InstallFileName { get; set; }
    }
}
