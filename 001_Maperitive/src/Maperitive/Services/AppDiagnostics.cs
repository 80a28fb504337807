/*
 * Gathers a snapshot of the running application's environment, memory, map state, view size and
 * user settings into an AppDiagnosticsReport, and renders that report as plain text. The map
 * context, viewport and user settings are assigned through properties after construction. Any of
 * them still null is skipped when a snapshot is taken. CreateSnapshotReport(Exception) builds on
 * the plain snapshot and adds the exception and the text held by the log's in-memory appender.
 * AppDiagnosticsReport is a property bag whose ToString writes sections in a fixed order and
 * prints N/A for any missing value.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Text;
using Brejc.Cartography;
using Brejc.Common;
using Brejc.Common.FileSystem;
using Brejc.MapProjections;
using Brejc.Common.Props;
using Karta;
using Karta.MapControlling;
using log4net;
using log4net.Repository.Hierarchy;
using System.Reflection;

namespace Maperitive.Services
{
    /// <summary>
    /// Collects diagnostic data on demand and keeps no report of its own, so each snapshot reflects
    /// the moment of the call.
    /// </summary>
    public class AppDiagnostics : IAppDiagnostics
    {
        private readonly IApplicationInfo applicationInfo;
        /// <summary>
        /// Optional. When null, or when no main map is assigned, the report gets no map and no map
        /// position.
        /// </summary>
        private IMainMapContext mainMapContext;
        /// <summary>
        /// Optional. When null, ViewWidth and ViewHeight stay null and print as N/A.
        /// </summary>
        private IMapViewport mapViewport;

        public AppDiagnostics(IApplicationInfo applicationInfo)
        {
            this.applicationInfo = applicationInfo;
        }

        public IMainMapContext MainMapContext
        {
            get
            {
                return this.mainMapContext;
            }
            set
            {
                this.mainMapContext = value;
            }
        }

        public IMapViewport MapViewport
        {
            get
            {
                return this.mapViewport;
            }
            set
            {
                this.mapViewport = value;
            }
        }

        /// <summary>
        /// Optional. When null, the report's user settings list stays empty and its section is left
        /// out of the text.
        /// </summary>
        public IUserSettings UserSettings { get; set; }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public AppDiagnosticsReport CreateSnapshotReport()
        {
            AppDiagnosticsReport report = new AppDiagnosticsReport();
            // Reads the file version resource of the assembly that holds this code.
            FileVersionInfo fileVersion = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);

            report.AppLocation = Assembly.GetExecutingAssembly().Location;
            report.AppVersion = fileVersion.FileVersion;
            // Environment.Version gives the common language runtime version, kept as a Version
            // object and printed through its ToString.
            report.ClrVersion = Environment.Version; 
            report.MonoVersion = ApplicationInfo.MonoVersionStatic;
            // Only 64 or 32 is ever stored, chosen by the application info flag.
            report.Bitness = applicationInfo.Is64Bit ? 64 : 32;
            report.CurrentCulture = CultureInfo.CurrentCulture;
            report.CurrentUICulture = CultureInfo.CurrentUICulture;
            report.ProcessorsCount = Environment.ProcessorCount;
            report.MemoryUsed = this.applicationInfo.MemoryUsed;
            report.GCTotalMemory = this.applicationInfo.GCTotalMemory;
            
            // Total physical memory is read differently per runtime. On either path a failed read
            // leaves the property at its default of 0, which the text report then formats as a
            // zero size.
            if (applicationInfo.IsMono)
            {
                try
                {
                    // The counter is disposed right after its raw value is read. Any exception
                    // from creating or reading it is swallowed so that a report can still be
                    // produced.
                    using (PerformanceCounter pc = new PerformanceCounter("Mono Memory", "Total Physical Memory"))
                    {
                        report.TotalPhysicalMemory = pc.RawValue;
                    }
                }
                catch
                {
                    // ignore exceptions
                }
            }
            else
            {
                // On the non-Mono path the Win32 GlobalMemoryStatusEx call fills this structure,
                // and its result is used only when the call returns true.
                NativeMethods.MEMORYSTATUSEX memStatus = new NativeMethods.MEMORYSTATUSEX();
                if (NativeMethods.GlobalMemoryStatusEx(memStatus))
                {
                    // The unsigned total is cast to long for the report.
                    report.TotalPhysicalMemory = (long)memStatus.ullTotalPhys;
                }
            }

            report.OSVersion = Environment.OSVersion;
            report.UtcTime = DateTime.UtcNow;
            // Both checks are needed: the context may never have been assigned, and an assigned
            // context may still have no main map.
            if (this.mainMapContext != null && this.mainMapContext.IsMainMapAssigned)
            {
                IMap map = this.mainMapContext.MainMap;
                report.Map = map;
                // Lists the projection parameters for the map's current observer as
                // abbreviation=value pairs joined by a comma and a space. For example, parameters
                // A and B with values 1 and 2 give "A=1, B=2".
                string mapPosition = map.MapProjection.FetchProjectionParameters(map.MapProjection.Observer).Concat(p => String.Format(CultureInfo.InvariantCulture, "{0}={1}", p.ParameterAbbreviation, p.ExactValueAsString), ", ");
                report.CurrentMapPosition = mapPosition;
            }

            if (this.mapViewport != null)
            {
                // The logical sizes are cast to int, which drops any fraction, so a width of 800.7
                // is reported as 800.
                report.ViewHeight = (int)this.mapViewport.LogicalHeight;
                report.ViewWidth = (int)this.mapViewport.LogicalWidth;
            }

            // Settings are added last. The method leaves the report unchanged when no settings
            // object was assigned.
            AddUserSettingsToReport(report);

            return report;
        }

        /// <summary>
        /// Adds the exception and the in-memory log to the plain snapshot. The parameterless
        /// overload sets neither of them.
        /// </summary>
        public AppDiagnosticsReport CreateSnapshotReport(Exception exception)
        {
            AppDiagnosticsReport report = this.CreateSnapshotReport();
            report.Exception = exception;
            AddLogToReport(report);
            return report;
        }

        private void AddUserSettingsToReport(AppDiagnosticsReport report)
        {
            if (this.UserSettings != null)
            {
                // Properties are sorted by Id, so the report order does not depend on the order in
                // which the schema registered them.
                foreach (IPropertyDescriptor pd in this.UserSettings.Schema.ListProperties().AsQueryable().OrderBy(d => d.Id))
                {
                    // Properties tagged with the private metadata are left out of the report
                    // entirely.
                    if (pd.HasMetadata("private"))
                        continue;

                    // A property with no value, or with a null value, is still listed with a null
                    // value, which ToString prints as N/A.
                    string val = null;
                    if (this.UserSettings.HasValue(pd.Id))
                    {
                        object obj = this.UserSettings.GetValue(pd.Id);
                        if (obj != null)
                            val = obj.ToString();
                    }
                    report.UserSettings.Add(new KeyValuePair<string, string>(pd.Id, val));
                }
            }
        }

        private static void AddLogToReport(AppDiagnosticsReport report)
        {
            // Looks up the appender named Memory on the root logger of the default log4net
            // repository. If it is missing or is not a RenderingMemoryAppender, Log stays null and
            // ToString omits the Log section.
            RenderingMemoryAppender logAppender = (((log4net.LogManager.GetRepository()) as Hierarchy).Root.GetAppender("Memory") as RenderingMemoryAppender);
            if (logAppender != null)
            {
                report.Log = logAppender.LogToString;
            }
        }
    }

    /// <summary>
    /// Holds one diagnostics snapshot. AppDiagnostics fills its properties, and ToString reads them
    /// back.
    /// </summary>
    public class AppDiagnosticsReport
    {
        private string appLocation;
        private string appVersion;
        private Version clrVersion;
        private CultureInfo currentCulture;
        private CultureInfo currentUICulture;
        private Exception exception;
        private IMap map;
        private OperatingSystem osVersion;
        private DateTime utcTime;
        /// <summary>
        /// Null when no viewport was assigned, which prints as N/A rather than 0.
        /// </summary>
        private int? viewHeight;
        private int? viewWidth;
        /// <summary>
        /// Created together with the report and never reassigned, so UserSettings is never null and
        /// entries are simply appended.
        /// </summary>
        private List<KeyValuePair<string, string>> userSettings = new List<KeyValuePair<string, string>>();

        public string AppLocation
        {
            get
            {
                return this.appLocation;
            }
            set
            {
                this.appLocation = value;
            }
        }

        public string AppVersion
        {
            get
            {
                return this.appVersion;
            }
            set
            {
                this.appVersion = value;
            }
        }

        public Version ClrVersion
        {
            get
            {
                return this.clrVersion;
            }
            set
            {
                this.clrVersion = value;
            }
        }

        public string MonoVersion
        {
            get;
            set;
        }

        public int Bitness
        {
            get;
            set;
        }

        public CultureInfo CurrentCulture
        {
            get
            {
                return this.currentCulture;
            }
            set
            {
                this.currentCulture = value;
            }
        }
        
        public string CurrentMapPosition
        {
            get;
            set;
        }

        public CultureInfo CurrentUICulture
        {
            get
            {
                return this.currentUICulture;
            }
            set
            {
                this.currentUICulture = value;
            }
        }
        
        public Exception Exception
        {
            get
            {
                return this.exception;
            }
            set
            {
                this.exception = value;
            }
        }

        public string Log
        {
            get;
            set;
        }

        public IMap Map
        {
            get
            {
                return this.map;
            }
            set
            {
                this.map = value;
            }
        }

        public OperatingSystem OSVersion
        {
            get
            {
                return this.osVersion;
            }
            set
            {
                this.osVersion = value;
            }
        }

        public int ProcessorsCount
        {
            get;
            set;
        }

        public Int64 MemoryUsed
        {
            get;
            set;
        }

        public Int64 GCTotalMemory
        {
            get;
            set;
        }

        public Int64 TotalPhysicalMemory
        {
            get;
            set;
        }

        public DateTime UtcTime
        {
            get
            {
                return this.utcTime;
            }
            set
            {
                this.utcTime = value;
            }
        }

        public int? ViewHeight
        {
            get
            {
                return this.viewHeight;
            }
            set
            {
                this.viewHeight = value;
            }
        }

        public int? ViewWidth
        {
            get
            {
                return this.viewWidth;
            }
            set
            {
                this.viewWidth = value;
            }
        }

        public IList<KeyValuePair<string, string>> UserSettings
        {
            get
            {
                return this.userSettings;
            }
        }

        /// <summary>
        /// Writes the general section first, then map position and view size after a blank line.
        /// The Map sources, Exception, User Settings and Log sections follow, each only when it has
        /// data.
        /// </summary>
        public override string ToString()
        {
            StringBuilder report = new StringBuilder();
            AppendSectionHeading(report, "Diagnostics data:");
            // The g format with the invariant culture gives a short date and short time that do
            // not depend on the user's culture.
            AppendParameter(report, "Time (UTC)", this.utcTime.ToString("g", CultureInfo.InvariantCulture));
            AppendParameter(report, "App. version", this.appVersion);
            AppendParameter(report, "OS version", this.osVersion);
            AppendParameter(report, "CLR version", this.clrVersion);

            // The Mono line is written only when a Mono version was recorded.
            if (MonoVersion != null)
            {
                AppendParameter(report, "Mono version", this.MonoVersion);
            }

            AppendParameter(report, "Bitness", this.Bitness);
            AppendParameter(report, "Processors count", this.ProcessorsCount);
            // FormattingUtils turns byte counts into readable sizes using the invariant culture.
            AppendParameter(report, "Total physical memory", FormattingUtils.FormatByteSizeToString(this.TotalPhysicalMemory, CultureInfo.InvariantCulture));
            AppendParameter(report, "Memory used", FormattingUtils.FormatByteSizeToString(this.MemoryUsed, CultureInfo.InvariantCulture));
            AppendParameter(report, "Memory used (GC)", FormattingUtils.FormatByteSizeToString(this.GCTotalMemory, CultureInfo.InvariantCulture));
            AppendParameter(report, "App. location", this.appLocation);
            AppendParameter(report, "Current culture", this.currentCulture);
            AppendParameter(report, "Current UI culture", this.currentUICulture);
            report.AppendLine();
            AppendParameter(report, "Map position", this.CurrentMapPosition);
            // A null nullable int boxes to null, so an unset view size prints as N/A.
            AppendParameter(report, "View width", this.viewWidth);
            AppendParameter(report, "View height", this.viewHeight);

            if (this.map != null)
            {
                AppendSectionHeading(report, "Map sources:");
                // The always-true predicate enumerates every layer. Each layer is printed through
                // its own ToString on a tab-indented line.
                foreach (IMapDataLayer layer in this.map.EnumerateLayers(x => true))
                {
                    report.AppendFormat("\t{0}", layer);
                    report.AppendLine();
                }
            }

            if (this.exception != null)
            {
                AppendSectionHeading(report, "Exception:");
                // Exception.ToString includes the type, message, inner exceptions and stack trace.
                report.AppendLine(this.exception.ToString());
            }

            if (this.userSettings.Count > 0)
            {
                AppendSectionHeading(report, "User Settings:");
                foreach (var kvp in this.UserSettings)
                {
                    AppendParameter(report, kvp.Key, kvp.Value);
                }
            }

            if (this.Log != null)
            {
                AppendSectionHeading(report, "Log:");
                // The log text is appended as is, with no line break added after it.
                report.Append(this.Log);
            }

            return report.ToString();
        }

        /// <summary>
        /// Each section starts with a dashed line, then its name, then an empty line.
        /// </summary>
        private static void AppendSectionHeading(StringBuilder report, string sectionName)
        {
            report.AppendLine("-------------------------------------");
            report.AppendLine(sectionName);
            report.AppendLine(String.Empty);
        }

        private static void AppendParameter(StringBuilder report, string parameterName, object parameterValue)
        {
            // Values are formatted with the invariant culture, and a null value prints as N/A, so
            // every parameter line appears even when data is missing.
            report.AppendFormat(CultureInfo.InvariantCulture, "   {0}: {1}", parameterName, parameterValue ?? "N/A");
            report.AppendLine();
        }
    }
}
