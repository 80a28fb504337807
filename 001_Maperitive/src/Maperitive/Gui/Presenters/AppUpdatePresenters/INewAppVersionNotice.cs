/*
 * Notice given release change-log data and a bleeding-edge mode flag.
 */
using Maperitive.Updating;
using Maperitive.Gui.Presenters.Notices;

namespace Maperitive.Gui.Presenters.AppUpdatePresenters
{
	public interface INewAppVersionNotice : INotice
	{
		void SetChangeLog(AppReleasesData changeLog, bool bleedingEdgeMode);
	}
}
