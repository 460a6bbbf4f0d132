/*
 * Builds a fixed-size modal About box from nine caption and value pairs laid out as label rows,
 * with one OK button that both Enter and Esc press.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Branevik.Lib.Gui
{
	/// <summary>
	/// A modal box that shows the product's and the vendor's details, each beside its caption.
	/// </summary>
	public class AboutDialog : Form
	{
		public AboutDialog(string productName, string version, string copyright,
		                   string techPhone, string faxNumber, string salesPhone,
		                   string techEmail, string salesEmail, string websiteUrl)
		{
			// Captions and values pair by index, so both arrays must keep the same length and
			// order.
			string[] captions = {"Product:", "Version:", "Copyright:", "Technical support:", "Fax:",
			                     "Sales:", "Support e-mail:", "Sales e-mail:", "Web site:"};
			string[] values = {productName, version, copyright, techPhone, faxNumber,
			                   salesPhone, techEmail, salesEmail, websiteUrl};
			for(int i = 0; i < captions.Length; i++)
			{
				// Each row sits 22 pixels below the last: the ninth row (i = 8) starts at y = 188
				// and ends at 208, above the OK button at 220.
				Controls.Add(new Label {Text = captions[i], Location = new Point(12, 12 + i * 22), Size = new Size(110, 20)});
				Controls.Add(new Label {Text = values[i], Location = new Point(125, 12 + i * 22), Size = new Size(260, 20)});
			}
			Button okButton = new Button {Text = "OK", DialogResult = DialogResult.OK, Location = new Point(310, 220)};
			Controls.Add(okButton);
			AcceptButton = okButton;
			CancelButton = okButton;
			Text = "About " + productName;
			ClientSize = new Size(397, 255);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowIcon = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
		}
	}
}
