/*
 * Collects a service name and URL and registers the service inside the OK handler, not after the
 * dialog closes. The OK button has no DialogResult of its own, so the form closes with OK only
 * when registration returns no message. Otherwise the message is shown and the entries stay open
 * for correction. Cancel and Escape close with Cancel without registering.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using SoldeVex.Utilities;
using SoldeVex.Windows.Utilities;

namespace SoldeVex.CaltaZo.WmsBackgroundProvider
{
	/// <summary>
	/// Asks for the name and URL of a Web Map Service; OK registers it, and a failure is shown with
	/// the dialog staying open.
	/// </summary>
	public class WmsBackgroundProviderDlgAddWms : Form
	{
		private readonly TextBox textBoxName = new TextBox { Name = "textBoxName", Location = new Point(130, 12), Width = 380 };
		private readonly TextBox textBoxUrl = new TextBox { Name = "textBoxUrl", Location = new Point(130, 42), Width = 380 };

		public WmsBackgroundProviderDlgAddWms()
		{
			Text = "Neuer Kartendienst (WMS)";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterParent;
			MinimizeBox = MaximizeBox = ShowInTaskbar = false;
			ClientSize = new Size(525, 110);
			Button buttonOk = new Button { Name = "buttonOk", Text = "OK", Location = new Point(349, 75) };
			Button buttonCancel = new Button { Name = "buttonCancel", Text = "Abbrechen", DialogResult = DialogResult.Cancel, Location = new Point(435, 75) };
			buttonOk.Click += buttonOk_Click;
			Controls.AddRange(new Control[] {
				new Label { Text = "&Name:", Location = new Point(12, 15), AutoSize = true }, textBoxName,
				new Label { Text = "&URL:", Location = new Point(12, 45), AutoSize = true }, textBoxUrl, buttonOk, buttonCancel });
			AcceptButton = buttonOk;
			CancelButton = buttonCancel;
		}

		public string ServiceName
		{
			// Both properties return trimmed text, so registration never sees leading or trailing
			// blanks.
			get { return textBoxName.Text.Trim(); }
			set { textBoxName.Text = value; }
		}

		public string ServiceUrl
		{
			get { return textBoxUrl.Text.Trim(); }
			set { textBoxUrl.Text = value; }
		}

		private void buttonOk_Click(object sender, EventArgs e)
		{
			// Uses a new services object on each click and passes the URL before the name. The
			// returned message counts as an error when Str.IsValid accepts it.
			string message = new WmsBackgroundProviderServices().WmsBackgroundProviderRegisterWms(this, ServiceUrl, ServiceName);
			if (Str.IsValid(message))
				FormUtilities.Alert(this, message);
			else
				DialogResult = DialogResult.OK;
		}
	}
}
