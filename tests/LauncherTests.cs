/*
 * Checks that the launcher, run from an unrelated working folder, starts TRA.EXE in its own
 * program folder without changing TRA.INI, and that IniConfigManager reads and writes like Windows
 * profile strings.
 */
using System.Diagnostics;
using System.IO;
using System.Threading;
using Branevik.Lib.Install;
using Xunit;

namespace Branevik.Tests
{
	public class LauncherTests
	{
		[Fact]
		public void StartedFromAnotherFolderStartsTraExeInTheProgramFolder()
		{
			var programDir = TestFolders.Create();
			var dataDir = TestFolders.Create();
			foreach (var file in new[] {"BranevikLauncher.exe", "Branevik.Lib.dll", "TRA.EXE"})
				File.Copy(Path.Combine(Helper.GetAppDir(), file), Path.Combine(programDir, file));
			var traIni = Path.Combine(programDir, "TRA.INI");
			var settings = "[Directories]\nDataDir=" + dataDir + "\n";
			File.WriteAllText(traIni, settings);

			var start = new ProcessStartInfo("mono", "\"" + Path.Combine(programDir, "BranevikLauncher.exe") + "\"");
			start.WorkingDirectory = TestFolders.Create();
			start.UseShellExecute = false;
			using (var launcher = Process.Start(start))
			{
				// A failure shows a modal error box, and the launcher does not end.
				var ended = launcher.WaitForExit(60000);
				if (!ended)
					launcher.Kill();
				Assert.True(ended, "the launcher showed an error");
			}

			var log = Path.Combine(programDir, "TRA.LOG");
			// Polls up to 100 times at 100 ms, about 10 seconds, until the log exists and is not
			// empty.
			for (var i = 0; i < 100 && (!File.Exists(log) || new FileInfo(log).Length == 0); i++)
				Thread.Sleep(100);
			Assert.Equal("TRA.EXE started in " + programDir + " with:", File.ReadAllText(log).Trim());
			// TRA.INI must read exactly as the test wrote it.
			Assert.Equal(settings, File.ReadAllText(traIni));
		}

		[Fact]
		public void IniFilesFollowTheRulesOfWindowsProfileStrings()
		{
			var path = Path.Combine(TestFolders.Create(), "TEST.INI");
			var ini = new IniConfigManager(path);
			Assert.Equal("default", ini.GetPrivateProfileString("Temp", "EncryptSuccess", "default"));
			ini.WritePrivateProfileString("Temp", "EncryptSuccess", "0");
			// A missing file returns the default, and the first write creates the section and the
			// key.
			Assert.Equal(new[] {"[Temp]", "EncryptSuccess=0"}, File.ReadAllLines(path));

			File.WriteAllLines(path, new[] {"; settings", "[Directories]", " DataDir = C:\\Data ", ";Other=x", "", "[Temp]", "IsWindows64=1"});
			// Section and key match ignoring case, and spaces around the key and value are
			// trimmed; ";Other=x" is a comment, so Other is not found.
			Assert.Equal("C:\\Data", ini.GetPrivateProfileString("directories", "DATADIR", ""));
			Assert.Equal("none", ini.GetPrivateProfileString("Directories", "Other", "none"));
			Assert.Equal("none", ini.GetPrivateProfileString("Vendor", "DataDir", "none"));

			ini.WritePrivateProfileString("DIRECTORIES", "datadir", "C:\\DATA~1");
			ini.WritePrivateProfileString("Directories", "Other", "1");
			ini.WritePrivateProfileString("Vendor", "ProductName", "P");
			// DataDir keeps the file's spelling, Other is inserted after the section's last
			// non-blank line, the comment, and [Vendor] is appended at the end.
			Assert.Equal(new[] {"; settings", "[Directories]", "DataDir=C:\\DATA~1", ";Other=x", "Other=1", "", "[Temp]", "IsWindows64=1", "[Vendor]", "ProductName=P"},
			             File.ReadAllLines(path));
		}
	}
}
