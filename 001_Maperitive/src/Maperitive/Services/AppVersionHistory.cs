/*
 * XML-serializable model of an application version history: a history root that holds repeated
 * version elements, each with an identifier, a description, an auto-update flag and a url.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Xml.Serialization;

namespace Maperitive.Services
{
	[XmlRoot(ElementName = "history")]
	public class AppVersionHistory
	{
		/// <summary>
		/// XmlElement on the list makes each item a version element placed directly under history,
		/// with no wrapping element around the list.
		/// </summary>
		[XmlElement(ElementName = "version")]
		[SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly")]
		[SuppressMessage("Microsoft.Design", "CA1002:DoNotExposeGenericLists")]
		public System.Collections.Generic.List<AppVersionInfo> Versions
		{
			get { return this.versions; }
			set { this.versions = value; }
		}

		private System.Collections.Generic.List<AppVersionInfo> versions = new System.Collections.Generic.List<AppVersionInfo>();
	}

	public class AppVersionInfo
	{
		[XmlElement("version_id")]
		public string Version
		{
			get { return this.version; }
			set { this.version = value; }
		}

		[XmlElement("description")]
		public string Description
		{
			get { return this.description; }
			set { this.description = value; }
		}

		/// <summary>
		/// Read as an XML boolean, so the element must hold true, false, 1 or 0, or deserialization
		/// fails.
		/// </summary>
		[XmlElement("autoupdate")]
		public bool CanAutoUpdate
		{
			get { return this.canAutoUpdate; }
			set { this.canAutoUpdate = value; }
		}

		[XmlElement("url")]
		public string UpdateLocation
		{
			get { return this.updateLocation; }
			set { this.updateLocation = value; }
		}

		private string version;
		private string description;
		private bool canAutoUpdate;
		private string updateLocation;
	}
}
