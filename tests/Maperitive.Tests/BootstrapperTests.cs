/*
 * Tests the update bootstrapper's entry point: one run copies a new source tree over an install
 * directory, and an unknown update protocol version is refused. The copy test points the process's
 * current directory at the source tree and captures the console, then restores both in a finally
 * block because they are process-wide state.
 */
using System;
using System.IO;
using Xunit;

namespace Maperitive.Tests
{
	public class BootstrapperTests
	{
		[Fact]
		public void UpdateCopiesTheTreeAndBacksUpRules()
		{
			string root = Path.Combine(Path.GetTempPath(), "mbt-" + Guid.NewGuid().ToString("N"));
			string source = Path.Combine(root, "new"), install = Path.Combine(root, "install");
			Directory.CreateDirectory(Path.Combine(source, "rules"));
			Directory.CreateDirectory(Path.Combine(source, "lib", "deep"));
			Directory.CreateDirectory(Path.Combine(install, "rules"));
			File.WriteAllText(Path.Combine(source, "rules", "x.mrules"), "new rules");
			File.WriteAllText(Path.Combine(source, "lib", "deep", "a.txt"), "a");
			File.WriteAllText(Path.Combine(source, "Maperitive.exe"), "exe");
			File.WriteAllText(Path.Combine(install, "rules", "x.mrules"), "old rules");

			string oldDir = Environment.CurrentDirectory;
			TextWriter oldOut = System.Console.Out;
			StringWriter output = new StringWriter();
			try
			{
				// Main takes the new files from the current directory; its arguments are the
				// protocol version, the install directory and the exe path.
				Environment.CurrentDirectory = source;
				System.Console.SetOut(output);
				Maperitive.Bootstrapper.Program.Main(new[] { "v1", install, Path.Combine(install, "Maperitive.exe") });
			}
			finally
			{
				System.Console.SetOut(oldOut);
				Environment.CurrentDirectory = oldDir;
			}

			Assert.Equal("new rules", File.ReadAllText(Path.Combine(install, "rules", "x.mrules")));
			// The rules file that already existed is kept with a .backup suffix, while
			// Maperitive.exe, absent from the install before, gets no backup.
			Assert.Equal("old rules", File.ReadAllText(Path.Combine(install, "rules", "x.mrules.backup")));
			Assert.Equal("a", File.ReadAllText(Path.Combine(install, "lib", "deep", "a.txt")));
			Assert.True(File.Exists(Path.Combine(install, "Maperitive.exe")));
			Assert.False(File.Exists(Path.Combine(install, "Maperitive.exe.backup")));
			Assert.Contains("Updating files...", output.ToString());
			Directory.Delete(root, true);
		}

		[Fact]
		public void UnknownProtocolVersionIsRefused()
		{
			NotSupportedException ex = Assert.Throws<NotSupportedException>(
				() => Maperitive.Bootstrapper.Program.Main(new[] { "v2", "dest", "Maperitive.exe" }));
			Assert.Equal("The bootstrapper does not support this version of the update mechanism.", ex.Message);
		}
	}
}
