/*
 * A background task that looks for a newer stable release and, if one exists, shows a new-version
 * notice. ExecuteTask first asks ShouldSkipChecking whether the checking period has passed since
 * lastCheckTime. It then records the current time, probes internet access, fetches the release
 * history and hands it to PublishNoticeAboutAnyNewVersion. lastCheckTime is the only state kept
 * between runs. It is restored by LoadSettings and written back by SaveSettings, so the period
 * also holds across restarts when those calls are made around execution.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using Brejc.Common.FileSystem;
using Brejc.Common.Misc;
using Brejc.Common.Props;
using Brejc.Common.Tasks;
using Brejc.Common.Web;
using Maperitive.Gui.Presenters;
using Maperitive.Services;
using Maperitive.Updating;

namespace Maperitive.Processing.Tasks
{
    public class CheckForUpdatesTask : TaskBase, ISettingsConsumer
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(CheckForUpdatesTask));

        /// <summary>
        /// Settings key under which lastCheckTime is saved by SaveSettings and read back by
        /// LoadSettings.
        /// </summary>
        public const string LastCheckSettingId = "LastUpdateCheckTime";

        /// <summary>
        /// When true, ShouldSkipChecking returns false at once, so every run checks regardless of
        /// the last check time or period.
        /// </summary>
        private bool checkAlways = false;
        /// <summary>
        /// Null means no check time is known, for example before LoadSettings has supplied one;
        /// ShouldSkipChecking then lets the check run.
        /// </summary>
        private DateTime? lastCheckTime = null;
        /// <summary>
        /// Minimum gap between checks. With the one-day default, a check made at 10:00 causes runs
        /// until 10:00 the next day to be skipped.
        /// </summary>
        private TimeSpan checkingPeriod = TimeSpan.FromDays(1);
        private Uri maperitiveUpdateInfoUrl = new Uri("http://updates.example/download/update.xml");

        private readonly IWebClientFactory webClientFactory;
        private readonly ITimeService timeService;
        private readonly IAppUpdatesInfoFetcher appUpdatesInfoFetcher;
        private readonly IApplicationInfo applicationInfo;
        private readonly INoticeFactory noticeFactory;

        public CheckForUpdatesTask(IWebClientFactory webClientFactory, ITimeService timeService, IAppUpdatesInfoFetcher appUpdatesInfoFetcher, IApplicationInfo applicationInfo, INoticeFactory noticeFactory)
        {
            this.webClientFactory = webClientFactory;
            this.timeService = timeService;
            this.appUpdatesInfoFetcher = appUpdatesInfoFetcher;
            this.applicationInfo = applicationInfo;
            this.noticeFactory = noticeFactory;
        }

        #region ITask Members

        /// <summary>
        /// Background, since a run can wait on the network: up to a 5-second availability probe
        /// plus the history fetch.
        /// </summary>
        public override TaskType TaskType
        {
            get
            {
                return TaskType.Background;
            }
        }

        public override string Title
        {
            get
            {
                return "CheckForUpdates";
            }
        }

        #endregion

        #region Properties

        public bool CheckAlways
        {
            get
            {
                return this.checkAlways;
            }
            set
            {
                this.checkAlways = value;
            }
        }

        public TimeSpan CheckingPeriod
        {
            get
            {
                return this.checkingPeriod;
            }
            set
            {
                this.checkingPeriod = value;
            }
        }

        public Uri MaperitiveUpdateInfoUrl
        {
            get
            {
                return this.maperitiveUpdateInfoUrl;
            }
            set
            {
                this.maperitiveUpdateInfoUrl = value;
            }
        }

        #endregion

        #region ITask implementation

        /// <summary>
        /// Executes the task.
        /// </summary>
        /// <param name="context">Context.</param>
        public override bool RequiresUserInput()
        {
            return false;
        }

        public override void ExecuteTask(ITaskExecutionContext context)
        {
            if (ShouldSkipChecking())
            {
                return;
            }

            // The time is recorded before any network step, so an offline or failed check still
            // counts, and the next attempt waits a full period.
            UpdateLastCheckTime();

            try
            {
                // Without access the task ends quietly; no notice is shown and no error is logged.
                if (!IsInternetAccessAvailable())
                {
                    return;
                }

                AppReleasesData history = this.appUpdatesInfoFetcher.FetchUpdateHistory();

                PublishNoticeAboutAnyNewVersion(history);
            }
            catch (System.Net.WebException exc)
            {
                // Only WebException is caught and logged at info level; any other exception from
                // the fetch or the notice leaves this method.
                log.Info("Could not fetch version history", exc);
            }
        }

        #endregion

        #region ISettingsConsumer Members

        public void LoadSettings(IProperties settings)
        {
            // Restores the persisted time so the skip logic survives restarts; if this is not
            // called first, lastCheckTime stays null and the check runs.
            this.lastCheckTime = settings.Get2<DateTime>(LastCheckSettingId);
        }

        public void SaveSettings(IProperties settings)
        {
            // Persists the nullable time, including the value set by the latest ExecuteTask.
            settings.Set(LastCheckSettingId, this.lastCheckTime);
        }

        #endregion

        private bool ShouldSkipChecking()
        {
            if (checkAlways)
            {
                return false;
            }

            if (!this.lastCheckTime.HasValue)
            {
                return false;
            }

            DateTime now = this.timeService.CurrentTime;
            // Skips while the elapsed time is under the period. With a one-day period, a last
            // check 6 hours ago skips and one 30 hours ago checks. A clock set earlier than the
            // stored time gives a negative gap, which also skips.
            return (now - this.lastCheckTime.Value) < this.checkingPeriod;
        }

        private bool IsInternetAccessAvailable()
        {
            using (IWebClient webClient = webClientFactory.CreateWebClient())
            {
                // The client exists only for this probe and is disposed right after, with a
                // 5-second limit passed to the probe.
                return webClient.IsInternetAccessAvailable(TimeSpan.FromSeconds(5));
            }
        }

        private void UpdateLastCheckTime()
        {
            this.lastCheckTime = this.timeService.CurrentTime;
        }

        private void PublishNoticeAboutAnyNewVersion(AppReleasesData history)
        {            
            // Only releases flagged stable are considered; the result is null when there are none,
            // and then no notice is shown.
            AppReleaseInfo latestRelease = history.FindLatestReleaseThat(x => x.IsStable);
            // Compares parsed versions, so only a strictly greater release counts. For example,
            // 2.3.1 against a running 2.3.0 shows a notice, while equal versions do not.
            if (latestRelease != null && latestRelease.ParsedVersion > this.applicationInfo.AppVersion)
            {
                if (log.IsDebugEnabled)
                {
                    log.DebugFormat("A new version of Maperitive is out ({0})", latestRelease.Version);
                }
                Gui.Presenters.AppUpdatePresenters.INewAppVersionNotice notice = this.noticeFactory.CreateNewAppVersionNotice();
                // The notice receives the whole history, not only the latest release.
                notice.SetChangeLog(history, false);
                notice.Show();
                if (log.IsDebugEnabled)
                {
                    log.Debug("Finished publishing notice");
                }
            }
            else
            {
                if (log.IsDebugEnabled)
                {
                    log.Debug("We are running the latest version of Maperitive");
                }
            }
        }
    }
}
