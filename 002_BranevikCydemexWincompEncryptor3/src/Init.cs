/*
 * Entry point that picks the mode from the command line. No arguments opens EncryptorForm, while
 * exactly three arguments starting with /encrypt or /decrypt run the conversion without a window,
 * for example /encrypt C:\DATA\W.MDB C:\DATA\W.MDS. Any other argument list throws. Every
 * exception that escapes is reported in an error dialog, and cryptographic failures get an extra
 * explanatory line.
 */
using System;
using System.Security.Cryptography;
using System.Windows.Forms;
using Branevik.Lib.Gui;
using Branevik.Lib.Util;

namespace Branevik.Cydemex.WincompEncryptor32
{
    public static class Init
    {
        /// <summary>
        /// Windows Forms needs a single-threaded apartment on the UI thread for its forms and
        /// common dialogs.
        /// </summary>
        [STAThread]
        public static void Main(string[] args)
        {
            try {
                // Visual styles must be set before any window is created, so they come ahead of
                // parsing.
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);

                ParseArgs(args);
            }
            catch (CryptographicException ex) {
                const string msg = "The data could not be encrypted or decrypted.{0}Message:  {1}";
                var text = msg.FormatWith(Environment.NewLine, ex.Message);
                IOUtility.ShowErrorDialog(null, text);
            }
            catch (Exception ex) {
                IOUtility.ShowErrorDialog(null, ex.Message);
            }
        }

        private static void ParseArgs(string[] args)
        {
            if (args == null || args.Length == 0)
            {
                Application.Run(new EncryptorForm());
                return;
            }

            if (args.Length == 3)
            {
                // The comparison is exact and case-sensitive, so /ENCRYPT falls through to the
                // invalid command line error.
                if (args[0].Equals("/encrypt"))
                {
                    var inFile = args[1];
                    var outFile = args[2];

                    EncryptorCommandLine.EncryptWincompDatabase(inFile, outFile);
                    return;
                }
                if (args[0].Equals("/decrypt"))
                {
                    var inFile = args[1];
                    var outFile = args[2];

                    EncryptorCommandLine.DecryptWincompDatabase(inFile, outFile);
                    return;
                }
            }

            throw new WincompEncryptorException("Invalid command line.");
        }
    }
}
