/*
 * Shows three text lines, a bar and a cancel button in a fixed-size, centered window without a
 * control box. Each setter pumps pending messages, so the window repaints and a click can be
 * handled while the caller works. A click is passed on to OnCancel subscribers; the dialog does
 * not close itself.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Branevik.Lib.Gui
{
	/// <summary>
	/// A progress window with three lines of text, a bar and one button that raises OnCancel.
	/// The work it shows runs on the UI thread, so each setter lets the window repaint.
	/// </summary>
	public class CancelableProgressDialog : Form
	{
		private readonly Label label1 = new Label {Location = new Point(12, 12), Size = new Size(336, 18)};
		private readonly Label label2 = new Label {Location = new Point(12, 34), Size = new Size(336, 18)};
		private readonly Label label3 = new Label {Location = new Point(12, 56), Size = new Size(336, 18)};
		private readonly ProgressBar progressBar = new ProgressBar {Location = new Point(12, 80), Size = new Size(336, 20)};
		private readonly Button cancelButton = new Button {Location = new Point(273, 108)};

		public event EventHandler OnCancel;

		public CancelableProgressDialog()
		{
			Controls.AddRange(new Control[] {label1, label2, label3, progressBar, cancelButton});
			cancelButton.Click += cancelButton_Click;
			ClientSize = new Size(360, 143);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			ControlBox = false;
			StartPosition = FormStartPosition.CenterScreen;
		}

		public string CancelButtonText
		{
			get { return cancelButton.Text; }
			// DoEvents can run a queued cancel click here, so OnCancel handlers may fire inside
			// any setter.
			set { cancelButton.Text = value; Application.DoEvents(); }
		}

		public string Text1
		{
			get { return label1.Text; }
			set { label1.Text = value; Application.DoEvents(); }
		}

		public string Text2
		{
			get { return label2.Text; }
			set { label2.Text = value; Application.DoEvents(); }
		}

		public string Text3
		{
			get { return label3.Text; }
			set { label3.Text = value; Application.DoEvents(); }
		}

		/// <summary>0 to 100.</summary>
		public int Progress
		{
			get { return progressBar.Value; }
			// With the bar's default range, a value below 0 or above 100 throws
			// ArgumentOutOfRangeException.
			set { progressBar.Value = value; Application.DoEvents(); }
		}

		private void cancelButton_Click(object sender, EventArgs e)
		{
			// The local copy keeps the null check and the call on the same delegate if a
			// subscriber leaves meanwhile.
			EventHandler handler = OnCancel;
			if(handler != null)
				handler(this, e);
		}
	}
}
