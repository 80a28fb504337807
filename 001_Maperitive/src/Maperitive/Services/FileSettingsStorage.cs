/*
 * Stores settings as a UTF-8 text file named Settings.txt, made of key = value lines, in the
 * directory the application info gives for UserSettings. LoadSettings parses the file into a
 * properties bag and keeps it in Current; if there is no file, it returns an empty bag instead.
 * SaveSettings writes every property back and replaces the file.
 */
using Brejc.Common.FileSystem;
using Brejc.Common.Props;
using System;
using System.IO;
using System.Text;

namespace Maperitive.Services
{
	public class FileSettingsStorage : ISettingsStorage
	{
		private const string UserSettingsDirName = "UserSettings";

		private readonly IFileSystem fileSystem;
		private readonly IApplicationInfo appInfo;
		private IProperties current;

		public FileSettingsStorage(IFileSystem fileSystem, IApplicationInfo appInfo)
		{
			this.fileSystem = fileSystem;
			this.appInfo = appInfo;
		}

		public IProperties Current
		{
			get { return current; }
			set { current = value; }
		}

		public IProperties LoadSettings()
		{
			string fileName = this.SettingsFileName;
			if (this.fileSystem.DoesFileExist(fileName))
			{
				string contents = this.fileSystem.ReadFileAsString(fileName);
				this.current = ParseFileContents(contents);
			}
			else
			{
				this.current = new PropertiesBag(false);
			}

			return this.current;
		}

		public void SaveSettings(IProperties settings)
		{
			string settingsDirectory = this.appInfo.GetAppDirectoryPath(UserSettingsDirName);
			this.fileSystem.EnsureDirectoryExists(settingsDirectory);

			using (StringWriter output = new StringWriter(System.Globalization.CultureInfo.InvariantCulture))
			{
				foreach (string key in settings.EnumerateProperties())
				{
					// Keys and values are trimmed when loaded, so leading or trailing blanks in a
					// value do not survive a save and load round trip.
					output.WriteLine("{0} = {1}", key, settings.GetValue(key));
				}
				// Written without a byte order mark.
				this.fileSystem.SaveToFile(this.SettingsFileName, output.ToString(), new UTF8Encoding(false));
			}
		}

		private static IProperties ParseFileContents(string contents)
		{
			PropertiesBag settings = new PropertiesBag(false);
			using (StringReader reader = new StringReader(contents))
			{
				string line;
				// ReadLine returns null at the end of the text, and ParseLine returns false only
				// in that case, so blank lines do not stop the loop.
				do
				{
					line = reader.ReadLine();
				} while (ParseLine(settings, line));
			}

			return settings;
		}

		private static bool ParseLine(IProperties settings, string line)
		{
			if (string.IsNullOrEmpty(line))
			{
				return line != null;
			}
			// A line without '=' is ignored.
			int equalsPos = line.IndexOf('=');
			if (equalsPos == -1)
			{
				return true;
			}
			// Splits at the first '=' only. For example, "url = a=b " gives the key "url" and the
			// value "a=b".
			string key = line.Substring(0, equalsPos).Trim();
			string value = line.Substring(equalsPos + 1).Trim();

			settings.Set(key, value);
			return true;
		}

		private string SettingsFileName
		{
			get
			{
				string settingsDirectory = this.appInfo.GetAppDirectoryPath(UserSettingsDirName);
				return Path.Combine(settingsDirectory, "Settings.txt");
			}
		}
	}
}
