// The list of Maperitive releases (as the update information file describes them) that the update notices show.
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Maperitive.Updating
{
    [XmlRoot("releases")]
    public class AppReleasesData
    {
        /// <summary>
        /// XmlSerializer fills this existing list from the repeated release elements. Because the
        /// list starts empty, a document with no release elements gives an empty list, not null.
        /// </summary>
        private List<AppReleaseInfo> releases = new List<AppReleaseInfo>();

        [XmlElement("release")]
        public List<AppReleaseInfo> Releases
        {
            get { return this.releases; }
            set { this.releases = value; }
        }

        /// <summary>Finds the release with the highest version among those that match.</summary>
        public AppReleaseInfo FindLatestReleaseThat(Predicate<AppReleaseInfo> predicate)
        {
            // Linear scan that returns null when no release matches or the list is empty. A
            // release whose version only equals the current best does not replace it, so the first
            // one in the list wins a tie. Example: matching versions 1.2, 1.10 and 1.9 give 1.10,
            // because Version compares each part as a number.
            AppReleaseInfo latest = null;
            foreach (AppReleaseInfo release in this.releases)
            {
                if (predicate(release) && (latest == null || release.ParsedVersion > latest.ParsedVersion))
                {
                    latest = release;
                }
            }

            return latest;
        }
    }

    public class AppReleaseInfo
    {
        private List<string> changeLog = new List<string>();

        [XmlAttribute("version")]
        public string Version { get; set; }

        [XmlAttribute("date")]
        public DateTime ReleaseDate { get; set; }

        [XmlAttribute("stable")]
        public bool IsStable { get; set; }

        [XmlElement("download-url")]
        public string DownloadUrl { get; set; }

        [XmlElement("info-url")]
        public string InformationUrl { get; set; }

        [XmlElement("change")]
        public List<string> ChangeLog
        {
            get { return this.changeLog; }
            set { this.changeLog = value; }
        }

        [XmlIgnore]
        public Version ParsedVersion
        {
            // Parsed anew on every read. new Version throws for a null string or one like
            // "1.2beta", and needs two to four numeric parts, so one bad entry stops
            // FindLatestReleaseThat.
            get { return new Version(this.Version); }
        }
    }

    public interface IAppUpdatesInfoFetcher
    {
        AppReleasesData FetchUpdateHistory();
    }
}
