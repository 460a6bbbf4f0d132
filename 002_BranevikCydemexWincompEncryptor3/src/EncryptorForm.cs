/*
 * Window that turns an unsecured .mdb database into a secured .mds one. The two Browse buttons
 * fill read-only path boxes, and the Convert button becomes enabled only once both boxes are
 * filled. Clicking it disables the other controls, asks before overwriting an existing
 * destination, encrypts through EncryptHelper and can then delete the source. Each handler shows
 * its errors in an error dialog instead of passing them on.
 */
using System;
using System.Windows.Forms;
using System.IO;
using Branevik.TraOleNet;
using Branevik.Lib.Gui;
using Branevik.Lib.Util;

namespace Branevik.Cydemex.WincompEncryptor32
{
	public class EncryptorForm : Form
	{
	    private System.ComponentModel.IContainer components;
        private TextBox outputFileTextBox;
        private CheckBox deleteSourceCheckBox;
        private TextBox inputFileTextBox;
        private SaveFileDialog saveDialog;
        private OpenFileDialog openDialog;
        private Button secureDatabaseButton;
        private Label label1;
        private MenuStrip mainMenuStrip;
        private Button outputBrowseButton;
        private Button inputBrowseButton;
        /// <summary>
        /// Created in the constructor after InitializeComponent; supplies the window title and the
        /// details in the About dialog.
        /// </summary>
        private readonly AppVariables AppSettings;
		
		protected override void Dispose(bool disposing)
		{
			if(disposing && components != null) {
			    components.Dispose();
			}
			
			base.Dispose(disposing);
		}
		
		/// <summary>
		/// Builds the menu, the two path group boxes, the delete option and the Convert button,
		/// which starts disabled until both paths are chosen.
		/// </summary>
		private void InitializeComponent() {
			var fileMenuItem = new ToolStripMenuItem();
			var exitMenuItem = new ToolStripMenuItem();
			var helpMenuItem = new ToolStripMenuItem();
			var aboutMenuItem = new ToolStripMenuItem();
			var sourceGroupBox = new GroupBox();
			var destinationGroupBox = new GroupBox();
			var resources = new System.ComponentModel.ComponentResourceManager(typeof(EncryptorForm));
			inputBrowseButton = new Button();
			inputFileTextBox = new TextBox();
			outputFileTextBox = new TextBox();
			outputBrowseButton = new Button();
			mainMenuStrip = new MenuStrip();
			secureDatabaseButton = new Button();
			deleteSourceCheckBox = new CheckBox();
			saveDialog = new SaveFileDialog();
			openDialog = new OpenFileDialog();
			label1 = new Label();
			sourceGroupBox.SuspendLayout();
			destinationGroupBox.SuspendLayout();
			mainMenuStrip.SuspendLayout();
			SuspendLayout();
			// 
			// fileMenuItem
			// 
			fileMenuItem.DropDownItems.AddRange(new ToolStripItem[] {exitMenuItem});
			fileMenuItem.Name = "fileToolStripMenuItem";
			fileMenuItem.Size = new System.Drawing.Size(35, 20);
			fileMenuItem.Text = "&File";
			// 
			// exitMenuItem
			// 
			exitMenuItem.Name = "exitToolStripMenuItem";
			exitMenuItem.Size = new System.Drawing.Size(103, 22);
			exitMenuItem.Text = "E&xit";
			exitMenuItem.Click += new EventHandler(exitToolStripMenuItem_Click);
			// 
			// helpMenuItem
			// 
			helpMenuItem.DropDownItems.AddRange(new ToolStripItem[] {aboutMenuItem});
			helpMenuItem.Name = "helpToolStripMenuItem";
			helpMenuItem.Size = new System.Drawing.Size(40, 20);
			helpMenuItem.Text = "&Help";
			// 
			// aboutMenuItem
			// 
			aboutMenuItem.Name = "aboutToolStripMenuItem";
			aboutMenuItem.Size = new System.Drawing.Size(114, 22);
			aboutMenuItem.Text = "&About";
			aboutMenuItem.Click += new EventHandler(aboutToolStripMenuItem_Click);
			// 
			// sourceGroupBox
			// 
			sourceGroupBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			sourceGroupBox.Controls.Add(inputBrowseButton);
			sourceGroupBox.Controls.Add(inputFileTextBox);
			sourceGroupBox.Location = new System.Drawing.Point(9, 35);
			sourceGroupBox.Name = "sourceGroupBox";
			sourceGroupBox.Size = new System.Drawing.Size(416, 51);
			sourceGroupBox.TabIndex = 9;
			sourceGroupBox.TabStop = false;
			sourceGroupBox.Text = "Source - Unsecured Wincomp Database";
			// 
			// inputBrowseButton
			// 
			inputBrowseButton.Location = new System.Drawing.Point(335, 16);
			inputBrowseButton.Name = "inputBrowseButton";
			inputBrowseButton.Size = new System.Drawing.Size(75, 23);
			inputBrowseButton.TabIndex = 6;
			inputBrowseButton.Text = "&Browse";
			inputBrowseButton.UseVisualStyleBackColor = true;
			inputBrowseButton.Click += new EventHandler(inputBrowseButton_Click);
			// 
			// inputFileTextBox
			// 
			inputFileTextBox.Location = new System.Drawing.Point(9, 19);
			inputFileTextBox.Name = "inputFileTextBox";
			inputFileTextBox.ReadOnly = true;
			inputFileTextBox.Size = new System.Drawing.Size(320, 20);
			inputFileTextBox.TabIndex = 5;
			// 
			// destinationGroupBox
			// 
			destinationGroupBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			destinationGroupBox.Controls.Add(outputFileTextBox);
			destinationGroupBox.Controls.Add(outputBrowseButton);
			destinationGroupBox.Location = new System.Drawing.Point(9, 92);
			destinationGroupBox.Name = "destinationGroupBox";
			destinationGroupBox.Size = new System.Drawing.Size(416, 52);
			destinationGroupBox.TabIndex = 10;
			destinationGroupBox.TabStop = false;
			destinationGroupBox.Text = "Destination - Secured Wincomp Database";
			// 
			// outputFileTextBox
			// 
			outputFileTextBox.Location = new System.Drawing.Point(9, 19);
			outputFileTextBox.Name = "outputFileTextBox";
			outputFileTextBox.ReadOnly = true;
			outputFileTextBox.Size = new System.Drawing.Size(320, 20);
			outputFileTextBox.TabIndex = 5;
			// 
			// outputBrowseButton
			// 
			outputBrowseButton.Location = new System.Drawing.Point(335, 16);
			outputBrowseButton.Name = "outputBrowseButton";
			outputBrowseButton.Size = new System.Drawing.Size(75, 23);
			outputBrowseButton.TabIndex = 6;
			outputBrowseButton.Text = "B&rowse";
			outputBrowseButton.UseVisualStyleBackColor = true;
			outputBrowseButton.Click += new EventHandler(outputBrowseButton_Click);
			// 
			// mainMenuStrip
			// 
			mainMenuStrip.Items.AddRange(new ToolStripItem[] {fileMenuItem, helpMenuItem});
			mainMenuStrip.Location = new System.Drawing.Point(0, 0);
			mainMenuStrip.Name = "mainMenuStrip";
			mainMenuStrip.Size = new System.Drawing.Size(434, 24);
			mainMenuStrip.TabIndex = 0;
			mainMenuStrip.Text = "mainMenuStrip";
			// 
			// secureDatabaseButton
			// 
			secureDatabaseButton.Enabled = false;
			secureDatabaseButton.Location = new System.Drawing.Point(344, 150);
			secureDatabaseButton.Name = "secureDatabaseButton";
			secureDatabaseButton.Size = new System.Drawing.Size(75, 44);
			secureDatabaseButton.TabIndex = 8;
			secureDatabaseButton.Text = "&Convert Database";
			secureDatabaseButton.UseVisualStyleBackColor = true;
			secureDatabaseButton.Click += new EventHandler(secureDatabaseButton_Click);
			// 
			// deleteSourceCheckBox
			// 
			deleteSourceCheckBox.AutoSize = true;
			deleteSourceCheckBox.Location = new System.Drawing.Point(18, 154);
			deleteSourceCheckBox.Name = "deleteSourceCheckBox";
			deleteSourceCheckBox.Size = new System.Drawing.Size(246, 17);
			deleteSourceCheckBox.TabIndex = 7;
			deleteSourceCheckBox.Text = "Permanently delete source Wincomp database";
			deleteSourceCheckBox.UseVisualStyleBackColor = true;
			// 
			// saveDialog
			// 
			saveDialog.Filter = "Secured Wincomp Database (*.mds)|*.mds";
			saveDialog.ShowHelp = true;
			// 
			// openDialog
			// 
			openDialog.Filter = "Unsecured Wincomp Database (*.mdb)|*.mdb";
			openDialog.ShowHelp = true;
			// 
			// label1
			// 
			label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			label1.Location = new System.Drawing.Point(15, 207);
			label1.Name = "label1";
			label1.Size = new System.Drawing.Size(407, 56);
			label1.TabIndex = 11;
			label1.Text = resources.GetString("label1.Text");
			// 
			// EncryptorForm
			// 
			AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			AutoScaleMode = AutoScaleMode.Font;
			ClientSize = new System.Drawing.Size(434, 269);
			Controls.Add(label1);
			Controls.Add(destinationGroupBox);
			Controls.Add(sourceGroupBox);
			Controls.Add(secureDatabaseButton);
			Controls.Add(deleteSourceCheckBox);
			Controls.Add(mainMenuStrip);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MainMenuStrip = mainMenuStrip;
			MaximizeBox = false;
			Name = "EncryptorForm";
			ShowIcon = false;
			SizeGripStyle = SizeGripStyle.Hide;
			sourceGroupBox.ResumeLayout(false);
			sourceGroupBox.PerformLayout();
			destinationGroupBox.ResumeLayout(false);
			destinationGroupBox.PerformLayout();
			mainMenuStrip.ResumeLayout(false);
			mainMenuStrip.PerformLayout();
			ResumeLayout(false);
			PerformLayout();
		}
		
		/// <summary>
		/// Passing true enables the Convert button directly, without the path check in
		/// EnableDisableConvertButton.
		/// </summary>
		private void EnableDisableControls(bool enabled)
		{
			mainMenuStrip.Enabled = enabled;

			inputBrowseButton.Enabled = enabled;

			outputBrowseButton.Enabled = enabled;
			secureDatabaseButton.Enabled = enabled;
			deleteSourceCheckBox.Enabled = enabled;
		}

		private void EnableDisableConvertButton()
		{
			var sourceDbFile = inputFileTextBox.Text;
			var destinationDbFile = outputFileTextBox.Text;
			secureDatabaseButton.Enabled = sourceDbFile.Length > 0 &&
			                               destinationDbFile.Length > 0;
		}
		
		private void exitToolStripMenuItem_Click(object sender, EventArgs e)
		{
			// Skips Close while the form is already being torn down.
			if(!Disposing && !IsDisposed) {
				Close();
			}
		}
		
		private void aboutToolStripMenuItem_Click(object sender, EventArgs e)
		{
			try {
				var productName = AppSettings.VendorInfo.ProductName;
				var version = AppSettings.ProductVersion;
				var copyright = AppSettings.ProductCopyright;
				var techPhone = AppSettings.VendorInfo.CompanyTechPhone;
				var faxNumber = AppSettings.VendorInfo.CompanyFaxNumber;
				var salesPhone = AppSettings.VendorInfo.CompanySalesPhone;
				var techemail  = AppSettings.VendorInfo.CompanyTechEmail;
				var salesemail = AppSettings.VendorInfo.CompanySalesEmail;
				var websiteUrl = AppSettings.VendorInfo.CompanyUrl;

				using (var aboutForm = new AboutDialog(productName, version, copyright,
				                                       techPhone, faxNumber, salesPhone,
				                                       techemail, salesemail, websiteUrl))
				{
					aboutForm.ShowDialog(this);
				}
			}
			catch (Exception ex)
			{
				IOUtility.ShowErrorDialog(this, ex.Message);
			}
		}
		
		private void inputBrowseButton_Click(object sender, EventArgs e)
		{
			try {
				var dialogResult = openDialog.ShowDialog(this);
				if(dialogResult == DialogResult.OK) {
					// The chosen path is upper-cased before it is shown or used.
					var sourceFile = openDialog.FileName.ToUpper();
					
					// Fills the destination only when the user has not chosen one. The last three
					// characters are replaced with MDS, so C:\DATA\WINCOMP.MDB becomes
					// C:\DATA\WINCOMP.MDS.
					if(outputFileTextBox.Text.Length == 0) {
						var lengthWithoutExtension = sourceFile.Length - 3;
						var outputFileWithoutExtension = sourceFile.Substring(0, lengthWithoutExtension);
						var outputFile = outputFileWithoutExtension + "MDS";
						outputFileTextBox.Text = outputFile;
					}
					inputFileTextBox.Text = sourceFile;

					EnableDisableConvertButton();
				}
			}
			catch (Exception ex)
			{
				IOUtility.ShowErrorDialog(this, ex.Message);
			}
		}
		
		private void outputBrowseButton_Click(object sender, EventArgs e)
		{
			try {
				var dialogResult = saveDialog.ShowDialog(this);
				if(dialogResult == DialogResult.OK) {
					var destinationFile = saveDialog.FileName.ToUpper();
					outputFileTextBox.Text = destinationFile;

					EnableDisableConvertButton();
				}
			}
			catch (Exception ex)
			{
				IOUtility.ShowErrorDialog(this, ex.Message);
			}
		}

		private void secureDatabaseButton_Click(object sender, EventArgs e)
		{
			EnableDisableControls(false);
			
			try {
				var inputFile = inputFileTextBox.Text;
				var outputFile = outputFileTextBox.Text;
				var deleteSource = deleteSourceCheckBox.Checked;
				
				var encryptFile = true;
				// Overwriting needs a Yes; No leaves encryptFile false and the click does nothing
				// more.
				if(File.Exists(outputFile)) {
					const string msg = "The destination file already exists.{0}Do you want overwrite existing file?";
					var text = msg.FormatWith(Environment.NewLine);
					
					var dialogResult = MessageBox.Show(this, text, "Warning",
					                                   MessageBoxButtons.YesNo,
					                                   MessageBoxIcon.Warning);
					encryptFile = dialogResult == DialogResult.Yes;
				}
				
				if(encryptFile) {
					using (var encryptHelper = new EncryptHelper(inputFile, outputFile))
					{
						encryptHelper.Encrypt();
					}
					
					// The source is deleted only after Encrypt has returned and the helper has
					// been disposed; any exception skips the delete.
					if(deleteSource) {
						File.Delete(inputFile);
					}
				}
			}
			catch (Exception ex)
			{
				IOUtility.ShowErrorDialog(this, ex.Message);
			}
			finally {
				// Runs after success, refusal and error alike, so the controls are re-enabled in
				// every case.
				EnableDisableControls(true);
			}
		}
		
		/// <summary>
		/// InitializeComponent must run first, because the lines after it set properties on the
		/// dialogs it creates. Both dialogs then open in the DataDir that TraConfig reports.
		/// </summary>
		public EncryptorForm()
		{
			InitializeComponent();
			AppSettings = new AppVariables();
			Text = AppSettings.VendorInfo.ProductName;
		    var config = new TraConfig();
		    saveDialog.InitialDirectory = config.DataDir;
		    openDialog.InitialDirectory = config.DataDir;
		}
		
	}
}
