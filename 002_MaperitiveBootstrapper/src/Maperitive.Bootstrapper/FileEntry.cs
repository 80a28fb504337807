/*
 * Describes one directory entry returned by IOperatingSystem.ListDirectoryContents. It records the
 * bare name, the full path, and whether the entry is a file or a directory. ConsoleApp combines
 * the bare name with the destination folder.
 */
namespace Maperitive.Bootstrapper
{
	public class FileEntry
	{
		public enum FileEntryType
		{
			File,
			Dir
		}

		private readonly string localName;
		private readonly string fullPath;
		private readonly FileEntryType entryType;

		public FileEntry(string localName, string fullPath, FileEntryType entryType)
		{
			this.localName = localName;
			this.fullPath = fullPath;
			this.entryType = entryType;
		}

		public string LocalName
		{
			get { return this.localName; }
		}

		public string FullPath
		{
			get { return this.fullPath; }
		}

		public FileEntryType EntryType
		{
			get { return this.entryType; }
		}
	}
}
