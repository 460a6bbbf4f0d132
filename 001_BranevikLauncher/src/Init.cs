/*
 * Reads DataDir from the TRA ini file and, if set, runs "net start" with that path's drive letter
 * when net.exe exists in the system folder. Unless the ini marks IsWindows64 as "1", it rewrites
 * an existing DataDir to its short path form when that differs. It then starts TRA.EXE from the
 * app directory, and any exception appears in an error message box.
 */
using System;
using System.IO;
using System.Diagnostics;
using Branevik.Lib.Install;

namespace Branevik.Launcher
{
	public static class Init
	{
		[STAThread]
		public static void Main() 
		{
			try
			{
				string strTraIni = Helper.GetTraIniPath();
				IniConfigManager objIni = new IniConfigManager(strTraIni);
				string strDataDir = objIni.GetPrivateProfileString("Directories", "DataDir", "");
				if(strDataDir.Length > 0)
				{
					// Takes the first character plus a colon, so "D:\Data" gives "D:".
					string strDriveName = strDataDir[0] + ":";
					string strWinPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.System);
					strWinPath = Helper.RemoveTrailingSlash(strWinPath);
					string strNetExe = strWinPath + "\\net.exe";
					if(File.Exists(strNetExe))
					{
						string strArgs = "start " + strDriveName;
						ProcessStartInfo netStartInfo = new ProcessStartInfo(strNetExe, strArgs);
						netStartInfo.CreateNoWindow = true;
						netStartInfo.WindowStyle = ProcessWindowStyle.Hidden;
						using (Process proc = Process.Start(netStartInfo))
						{
							// Waiting lets net start finish before the ini update and the program
							// launch.
							proc.WaitForExit();
						}
					}
					string strW64 = objIni.GetPrivateProfileString("Temp", "IsWindows64", "");
					if(!strW64.Equals("1"))
					{
						if(Directory.Exists(strDataDir))
						{
							string strShortPath = Helper.GetShortPath(strDataDir);
							if(!strDataDir.Equals(strShortPath))
								objIni.WritePrivateProfileString("Directories", "DataDir", strShortPath);
						}
					}
				}
				ProcessStartInfo processInfo = new ProcessStartInfo(Path.Combine(Helper.GetAppDir(), "TRA.EXE"));
				processInfo.UseShellExecute = false;
				processInfo.WorkingDirectory = Helper.GetAppDir();
				// The process is not waited on; disposing only releases the handle, and TRA.EXE
				// keeps running.
				using (Process process = Process.Start(processInfo))
				{
				}

			}
			catch(Exception ex)
			{
				System.Windows.Forms.MessageBox.Show(ex.Message, "Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
			}
		}

	}
}
