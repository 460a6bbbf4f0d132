using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace Branevik.Lib.Install
{
	/// <summary>
	/// Folders and paths of the installation that sits beside TRA.EXE.
	/// </summary>
	public static class Helper
	{
		[DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
		private static extern int GetShortPathName(string longPath, StringBuilder shortPath, int bufferLength);

		/// <summary>The running program's folder, without a trailing separator.</summary>
		public static string GetAppDir()
		{
			return RemoveTrailingSlash(AppDomain.CurrentDomain.BaseDirectory);
		}

		/// <summary>The appraisal program's folder, the one that holds TRA.INI.</summary>
		public static string GetAppraiseDir()
		{
			return GetAppDir();
		}

		public static string GetTraIniPath()
		{
			return Path.Combine(GetAppDir(), "TRA.INI");
		}

		public static string RemoveTrailingSlash(string path)
		{
			return path.TrimEnd('\\', '/');
		}

		/// <summary>
		/// The 8.3 short form of an existing path; where the system has no short names, the path as it is.
		/// </summary>
		public static string GetShortPath(string path)
		{
			if(Environment.OSVersion.Platform != PlatformID.Win32NT)
				return path;
			StringBuilder shortPath = new StringBuilder(260);
			int length = GetShortPathName(path, shortPath, shortPath.Capacity);
			if(length > shortPath.Capacity)
			{
				shortPath.Capacity = length;
				length = GetShortPathName(path, shortPath, shortPath.Capacity);
			}
			return length > 0 ? shortPath.ToString() : path;
		}
	}
}
