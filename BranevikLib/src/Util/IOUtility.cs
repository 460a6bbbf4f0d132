/*
 * Wraps two Windows calls: reading a drive's volume serial number through kernel32, and showing a
 * modal error message box over an owner window.
 */
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

namespace Branevik.Lib.Util
{
	public static class IOUtility
	{
		[DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
		private static extern bool GetVolumeInformation(string rootPathName, StringBuilder volumeName, int volumeNameSize,
			out uint volumeSerialNumber, out uint maximumComponentLength, out uint fileSystemFlags,
			StringBuilder fileSystemName, int fileSystemNameSize);

		/// <summary>The serial number of the volume on the drive.</summary>
		public static long GetVolumeSerialNumber(char driveLetter)
		{
			uint serialNumber, maximumComponentLength, fileSystemFlags;
			// For 'C' the root is "C:\"; null buffers with size 0 skip the volume and file-system
			// names, and a failure throws with the last Win32 error code.
			if(!GetVolumeInformation(driveLetter + @":\", null, 0, out serialNumber,
			                         out maximumComponentLength, out fileSystemFlags, null, 0))
				throw new Win32Exception(Marshal.GetLastWin32Error());
			// The unsigned value widens to long, so it is never negative.
			return serialNumber;
		}

		public static void ShowErrorDialog(IWin32Window owner, string message)
		{
			MessageBox.Show(owner, message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
		}
	}
}
