/*
 * Runs an encryption or decryption without the form and records the outcome as EncryptSuccess in
 * the Temp section of wincomp.ini, in the directory that Helper.GetAppraiseDir returns. The flag
 * is written as 0 first and as 1 only after the helper finishes and is disposed. If the helper
 * throws, the exception passes out and the flag stays 0.
 */
using Branevik.Lib.Util;
using Branevik.Lib.Install;

namespace Branevik.Cydemex.WincompEncryptor32
{
	public static class EncryptorCommandLine
	{
		public static void EncryptWincompDatabase(string inputDbFile, string outputDbFile)
		{
			EncryptOrDecryptWincompDatabase(inputDbFile, outputDbFile, true);
		}

		public static void DecryptWincompDatabase(string inputDbFile, string outputDbFile)
		{
			EncryptOrDecryptWincompDatabase(inputDbFile, outputDbFile, false);
		}

		private static void EncryptOrDecryptWincompDatabase(string inputDbFile, string outputDbFile, bool encrypt)
		{
			SetEncryptSuccess(false);

			using (var encryptHelper = new EncryptHelper(inputDbFile, outputDbFile))
			{
				encryptHelper.EncryptOrDecrypt(encrypt);
			}

			SetEncryptSuccess(true);
		}

		private static void SetEncryptSuccess(bool success)
		{
			var appraiseDir = Helper.GetAppraiseDir();

			var configFile = @"{0}\wincomp.ini".FormatWith(appraiseDir);

			var iniConfig = new IniConfigManager(configFile);

			var isEncryptSuccessful = success ? "1" : "0";

			const string sectionName = "Temp";
			const string keyName = "EncryptSuccess";
		    iniConfig.WritePrivateProfileString(sectionName, keyName, isEncryptSuccessful);
		}
	}
}
