/*
 * Copies one file into another through an RC2 stream copier, either encrypting or decrypting,
 * while a cancelable progress dialog shows the percentage, size, speed and time remaining. The
 * constructor opens both files and records the input length. EncryptOrDecrypt then builds a key
 * from the volume serial number of the drive holding the encrypted file, pairs it with a fixed
 * initialization vector, and starts the copy. The copier's progress event drives the three update
 * methods, which share startTime and inputSizeBytes. Dispose releases the dialog and both streams.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Branevik.Lib.Gui;
using Branevik.Lib.Util;

namespace Branevik.Cydemex.WincompEncryptor32
{
	public class EncryptHelper : IDisposable
	{
		private const double BYTES_IN_A_KILOBYTE = 1024.0;

		private readonly CancelableProgressDialog progressMonitor;
		private readonly Stream inputStream;
		private readonly Stream outputStream;
		private readonly string inputFile;
		private readonly string outputFile;
		/// <summary>
		/// Holds -1 when the input stream cannot report its length; the bar and the progress text
		/// treat any value at or below zero as an unknown size.
		/// </summary>
		private long inputSizeBytes;
		/// <summary>
		/// Set at the start of each run; the speed is averaged over the whole time since then, not
		/// over the last interval.
		/// </summary>
		private DateTime startTime;

		public void Encrypt()
		{
			EncryptOrDecrypt(true);
		}

		public void Decrypt()
		{
			EncryptOrDecrypt(false);
		}

		public void EncryptOrDecrypt(bool encrypt)
		{
			startTime = DateTime.UtcNow;

			progressMonitor.Show();
			var initVector = GetInitializationVector();
			// The key always comes from the encrypted side: the output file when encrypting, the
			// input file when decrypting. Both directions therefore read the same volume only
			// while the encrypted file stays on it.
			var rc2Key = GetKey(encrypt ? outputFile : inputFile);

			var streamCopier = InitStreamCopier();

			if(encrypt) {
				progressMonitor.Text = "Saving.  Please wait.";
				streamCopier.EncryptStream(inputStream, outputStream,
				                           initVector, rc2Key);
			}
			else {
				progressMonitor.Text = "Loading.  Please wait.";
				streamCopier.DecryptStream(inputStream, outputStream,
				                           initVector, rc2Key);
			}
			progressMonitor.Hide();
		}

		private RC2EncryptedStreamCopier InitStreamCopier()
		{
			var streamCopier = new RC2EncryptedStreamCopier();
			// Each progress report from the copier refreshes the bar and all three text lines of
			// the dialog.
			streamCopier.UpdateStreamProgress += streamCopier_UpdateStreamProgress;
			return streamCopier;
		}

		private void streamCopier_UpdateStreamProgress(object sender, CopyProgressEventArgs e)
		{
			var readBytes = e.Val;

			UpdateProgressBar(readBytes);
			UpdateProgressText(readBytes);
			UpdateSpeedText(readBytes);
		}

		/// <summary>
		/// Cancel only hides the dialog; this handler does not stop the copy.
		/// </summary>
		private void progressMonitor_OnCancel(object sender, EventArgs e)
		{
			progressMonitor.Hide();
		}

		private void UpdateProgressBar(long readBytes)
		{
			int progress;
			if(inputSizeBytes <= 0) {
				progress = 100; // Full - preferrable to empty.
			}
			else {
				// Example: 512 of 2048 bytes gives 25. The clamps keep the bar between 0 and 100
				// if more bytes are reported than the recorded length.
				var calcPercent = (readBytes / (double)inputSizeBytes) * 100;
				if(calcPercent <= 0) {
					progress = 0;
				}
				else if(calcPercent > 100) {
					progress = 100;
				}
				else {
					progress = (int)Math.Floor(calcPercent);
				}
			}

			progressMonitor.Progress = progress;
		}

		private void UpdateProgressText(long readBytes)
		{
			var readKiloBytes = readBytes / BYTES_IN_A_KILOBYTE;
			var totalKiloBytes = inputSizeBytes / BYTES_IN_A_KILOBYTE;

			string unit;
			double readProgress;
			double sizeProgress;

			// Bytes become kilobytes by dividing by 1024, but kilobytes become megabytes by
			// dividing by 1000: 2,097,152 bytes is 2048 KB, which is shown as 2.05 MB.
			if(totalKiloBytes >= 1000) {
				unit = "MB";
				readProgress = Math.Round(readKiloBytes/1000, 2);
				sizeProgress = Math.Round(totalKiloBytes/1000, 2);
			}
			else {
				unit = "KB";
				readProgress = Math.Round(readKiloBytes, 2);
				sizeProgress = Math.Round(totalKiloBytes, 2);
			}

			string sizeText;
			if(inputSizeBytes <= 0) {
				sizeText = "Unknown";
			}
			else {
				sizeText = sizeProgress.ToString();
			}

			// Argument {0} is the unit and appears after both numbers, as in "Progress:  1.02 MB
			// of 2.05 MB".
			progressMonitor.Text1 = "Progress:  {1} {0} of {2} {0}".FormatWith(
				unit, readProgress, sizeText);
		}

		private void UpdateSpeedText(long readBytes)
		{
			var readKiloBytes = readBytes / BYTES_IN_A_KILOBYTE;
			var totalKiloBytes = inputSizeBytes / BYTES_IN_A_KILOBYTE;
			var kiloBytesRemaining = totalKiloBytes - readKiloBytes;

			var endTime = DateTime.UtcNow;
			var elapsedTime = endTime.Subtract(startTime);

			double currentTransferSpeedKBPS;
			// A zero elapsed time would divide by zero, so the speed is set to 0, which later
			// yields the Unknown time text.
			if (elapsedTime.TotalSeconds > 0) {
				currentTransferSpeedKBPS = readKiloBytes / elapsedTime.TotalSeconds;
			}
			else {
				currentTransferSpeedKBPS = 0.0;
			}

			string unit;
			double speed;

			if(currentTransferSpeedKBPS >= 1000) {
				unit = "MB";
				speed = Math.Round(currentTransferSpeedKBPS/1000, 2);
			}
			else {
				unit = "KB";
				speed = Math.Round(currentTransferSpeedKBPS, 2);
			}

			progressMonitor.Text2 = "Speed:  {0} {1}/s".FormatWith(speed, unit);

			if(currentTransferSpeedKBPS == 0.0) {
				progressMonitor.Text3 = "Time Remaining:  Unknown";
				return;
			}

			// Example: 150 KB left at 1 KB/s gives 150 seconds. The modulo leaves 30 seconds and
			// the floor gives 2 whole minutes, shown as "2 minutes, 30 seconds".
			var secondsRemaining = kiloBytesRemaining/currentTransferSpeedKBPS;
			var secondsComponent = secondsRemaining%60;
			var ceilingSeconds = (long)Math.Ceiling(secondsComponent);

			var minutesRemaining = secondsRemaining/60;
			var floorMinutes = (long)Math.Floor(minutesRemaining);

			var minuteDescLabel = floorMinutes == 1 ? "minute" : "minutes";
			var secondDescLabel = ceilingSeconds == 1 ? "second" : "seconds";

			const string timeRemainingLabelMaskWithMinutes = "Time Remaining:  {0} {1}, {2} {3}";
			// Uses only {2} and {3}, so one FormatWith call with the same four arguments serves
			// all three texts.
			const string timeRemainingLabelMask = "Time Remaining:  {2} {3}";
			const string timeFinishedMsg = "Time Remaining:  Finished";

			string chosenLabelMask;
			if(floorMinutes > 0) {
				chosenLabelMask = timeRemainingLabelMaskWithMinutes;
			}
			else if (ceilingSeconds > 0) {
				chosenLabelMask = timeRemainingLabelMask;
			}
			else {
				chosenLabelMask = timeFinishedMsg;
			}
			progressMonitor.Text3 = chosenLabelMask.FormatWith(floorMinutes, minuteDescLabel,
			                                                   ceilingSeconds, secondDescLabel);
		}
		
		/// <summary>
		/// Stream.Length throws NotSupportedException on streams that cannot seek; those map to -1,
		/// the unknown-size value.
		/// </summary>
		private long GetStreamLength(Stream strm)
		{
			try {
				return strm.Length;
			}
			catch (NotSupportedException) {
				return -1;
			}
		}
		
		/// <summary>
		/// Directory.GetDirectoryRoot turns C:\DATA\W.MDS into C:\, which passes the check. A
		/// network path such as \\server\share\w.mds has a root that is not three characters ending
		/// in :\, so it raises WincompEncryptorException.
		/// </summary>
		private byte[] GetKey(string encryptedFile)
		{
			var driveLetter = Directory.GetDirectoryRoot(encryptedFile);
			if(driveLetter.Length != 3 || ! driveLetter.EndsWith(@":\")) {
				var errMsg = "\"{0}\" is not a valid drive letter.".FormatWith(driveLetter);
				throw new WincompEncryptorException(errMsg);
			}
			var driveLetterChar = driveLetter[0];
			var volumeSerialNumber = IOUtility.GetVolumeSerialNumber(driveLetterChar);
			// The bytes of the serial number are the RC2 key, so the same file gives a different
			// key on another volume.
			return BitConverter.GetBytes(volumeSerialNumber);
		}
		
		/// <summary>
		/// Returns the same constant vector on every call, for encryption and decryption alike.
		/// </summary>
		private byte[] GetInitializationVector()
		{
			return new byte[] {0x99, 0x39, 0xbb, 0xe3, 0xda, 0x6f, 0x18, 0xee};
		}

		/// <summary>
		/// Only the disposing path releases anything; the finalizer's call with false does nothing.
		/// The null checks cover a constructor that failed before both streams were opened.
		/// </summary>
		protected void Dispose(bool disposing)
		{
			if(disposing) {
				if(progressMonitor != null) {
					progressMonitor.Dispose();
				}

				if(outputStream != null) {
					outputStream.Dispose();
				}

				if(inputStream != null) {
					inputStream.Dispose();
				}
				
				GC.SuppressFinalize(this);
			}
		}

		public void Dispose()
		{
			Dispose(true);
		}

		/// <summary>
		/// Opens the input for reading and creates the output at once, so an existing output file
		/// is truncated as soon as the helper is built. If either open fails, everything created so
		/// far is disposed before the exception is rethrown.
		/// </summary>
		public EncryptHelper(string inputFile, string outputFile)
		{
			this.inputFile = inputFile;
			this.outputFile = outputFile;

			progressMonitor = new CancelableProgressDialog();
			progressMonitor.ShowInTaskbar = false;
			progressMonitor.CancelButtonText = "&Hide";
			progressMonitor.Text1 = "Progress:";
			progressMonitor.Text2 = "Speed:";
			progressMonitor.Text3 = "Time Remaining:";
			progressMonitor.OnCancel += progressMonitor_OnCancel;

			try {
				inputStream = File.OpenRead(inputFile);
				outputStream = File.Create(outputFile);
			}
			catch {
				Dispose();
				throw;
			}
			// Read after both opens succeed; GetStreamLength gives -1 for a stream without a
			// length.
			inputSizeBytes = GetStreamLength(inputStream);
		}
		~EncryptHelper()
		{
			Dispose(false);
		}

	}
}
