/*
 * Tests the encryptor: an RC2 round trip through the stream copier, command-line runs that stop on
 * an error, and the main window's folders, convert checks, About box and Exit.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Windows.Forms;
using Branevik.Cydemex.WincompEncryptor32;
using Branevik.Lib.Install;
using Branevik.Lib.Util;
using Xunit;

namespace Branevik.Tests
{
	public class EncryptorTests
	{
		private const string DriveLetterError = "\"/\" is not a valid drive letter.";

		[Fact]
		public void StreamCopierEncryptsWithRC2AndDecryptsOnlyWithTheSameKey()
		{
			var input = new byte[200000];
			new Random(1).NextBytes(input);
			var iv = new byte[] {0x99, 0x39, 0xbb, 0xe3, 0xda, 0x6f, 0x18, 0xee};
			var key = BitConverter.GetBytes(0x5A3C1E07L);
			var copier = new RC2EncryptedStreamCopier();
			long lastRead = 0;
			copier.UpdateStreamProgress += (sender, e) => lastRead = e.Val;

			var encrypted = new MemoryStream();
			copier.EncryptStream(new MemoryStream(input), encrypted, iv, key);
			// The copier reads 64 KiB blocks, 65536 three times then 3392, so the last progress
			// report is the full 200000.
			Assert.Equal(input.Length, lastRead);
			// PKCS7 always pads, and 200000 is a multiple of RC2's 8-byte block, so a whole pad
			// block is added: 200008 bytes.
			Assert.Equal((input.Length / 8 + 1) * 8, encrypted.Length);
			Assert.False(encrypted.ToArray().Take(input.Length).SequenceEqual(input));

			var decrypted = new MemoryStream();
			copier.DecryptStream(new MemoryStream(encrypted.ToArray()), decrypted, iv, key);
			Assert.Equal(input, decrypted.ToArray());

			var wrong = new MemoryStream();
			var error = Record.Exception(() => copier.DecryptStream(new MemoryStream(encrypted.ToArray()), wrong, iv, BitConverter.GetBytes(0x5A3C1E08L)));
			// With the wrong key the final padding check may throw, or may pass and leave
			// different bytes; either outcome is accepted.
			Assert.True(error is CryptographicException || !wrong.ToArray().SequenceEqual(input));
		}

		[Theory]
		[InlineData("/encrypt", DriveLetterError, "0")]
		[InlineData("/decrypt", DriveLetterError, "0")]
		[InlineData("/convert", "Invalid command line.", "1")]
		public void CommandLineStopsAtTheDriveLetterCheckHere(string command, string error, string encryptSuccess)
		{
			var folder = TestFolders.Create();
			var inFile = Path.Combine(folder, "IN.MDB");
			File.WriteAllBytes(inFile, new byte[5000]);
			var wincompIni = new IniConfigManager(Path.Combine(Helper.GetAppraiseDir(), "wincomp.ini"));
			// Presetting the flag to 1 shows whether a run resets it: encrypt and decrypt leave 0,
			// the unknown command leaves 1.
			wincompIni.WritePrivateProfileString("Temp", "EncryptSuccess", "1");

			var shown = ModalDialogs.CloseEach(() => Init.Main(new[] {command, inFile, Path.Combine(folder, "OUT.MDS")}));

			Assert.Contains(error, shown.Single());
			Assert.Equal(encryptSuccess, wincompIni.GetPrivateProfileString("Temp", "EncryptSuccess", ""));
		}

		[Fact]
		public void WindowStartsInTheDataFolderAndReportsAFailedConvert()
		{
			var dataDir = TestFolders.Create();
			// TRA.INI beside the test program points the data folder at a fresh directory, which
			// both file dialogs must then start in.
			File.WriteAllText(Helper.GetTraIniPath(), "[Directories]\nDataDir=" + dataDir + "\n");
			var inFile = Path.Combine(dataDir, "IN.MDB");
			File.WriteAllBytes(inFile, new byte[5000]);
			using (var form = new EncryptorForm())
			{
				form.Show();
				Assert.Equal("Wincomp Encryptor", form.Text);
				var note = Find<Label>(form, "label1");
				Assert.StartsWith("Note:", note.Text);
				Assert.True(note.Font.Bold);
				foreach (var dialog in new[] {"openDialog", "saveDialog"})
					Assert.Equal(dataDir, ((FileDialog)typeof(EncryptorForm).GetField(dialog, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form)).InitialDirectory);

				Find<TextBox>(form, "inputFileTextBox").Text = inFile;
				var outFile = Path.Combine(dataDir, "IN.MDS");
				File.WriteAllText(outFile, "kept");
				Find<TextBox>(form, "outputFileTextBox").Text = outFile;
				var convert = Find<Button>(form, "secureDatabaseButton");
				convert.Enabled = true;
				Find<CheckBox>(form, "deleteSourceCheckBox").Checked = true;
				// An existing output file stops the convert with an "already exists" box and
				// leaves that file unchanged.
				Assert.Contains("already exists", ModalDialogs.CloseEach(convert.PerformClick).Single());
				Assert.Equal("kept", File.ReadAllText(outFile));

				File.Delete(outFile);
				// After deletion the convert gets past that check and fails on the drive letter,
				// yet the input stays though deleting the source is checked, and the browse button
				// is enabled.
				var shown = ModalDialogs.CloseEach(convert.PerformClick);

				Assert.Contains(DriveLetterError, shown.Single());
				Assert.True(File.Exists(inFile));
				Assert.True(Find<Button>(form, "inputBrowseButton").Enabled);
			}
		}

		[Fact]
		public void AboutShowsTheProductAndTheVendor()
		{
			using (var form = new EncryptorForm())
			{
				form.Show();
				var about = ((ToolStripMenuItem)form.MainMenuStrip.Items[1]).DropDownItems[0];
				var shown = ModalDialogs.CloseEach(about.PerformClick).Single();
				Assert.Contains("Wincomp Encryptor", shown);
				Assert.Contains("8.4", shown);
				Assert.Contains("Copyright © 2009", shown);
			}
		}

		[Fact]
		public void ExitClosesTheWindow()
		{
			var form = new EncryptorForm();
			form.Show();
			((ToolStripMenuItem)form.MainMenuStrip.Items[0]).DropDownItems[0].PerformClick();
			Assert.True(form.IsDisposed);
		}

		private static T Find<T>(Form form, string name) where T : Control
		{
			// Controls.Find searches nested controls too, and Single fails the test when no
			// control or several carry the name.
			return (T)form.Controls.Find(name, true).Single();
		}
	}
}
