/*
 * Notice carrying the file name of a new version's install file.
 */
namespace Maperitive.Gui.Presenters.AppUpdatePresenters
{
	public interface IInstallNewVersionNotice : INotice
	{
		string InstallFileName { get; set; }
	}
}
