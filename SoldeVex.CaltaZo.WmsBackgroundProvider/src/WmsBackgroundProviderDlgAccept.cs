/*
 * Builds a fixed-size licence dialog entirely in code, with three labelled read-only boxes for
 * fees, abstract and access constraints. The two buttons close it through their DialogResult, OK
 * or Cancel, which the caller reads from ShowDialog; Enter and Escape act as these buttons.
 */
using System.Drawing;
using System.Windows.Forms;

namespace SoldeVex.CaltaZo.WmsBackgroundProvider
{
	/// <summary>
	/// Shows a service's fees, abstract and access constraints; OK accepts its licence.
	/// </summary>
	public class WmsBackgroundProviderDlgAccept : Form
	{
		public WmsBackgroundProviderDlgAccept(string fees, string theAbstract, string accessConstraints)
		{
			Text = "Lizenzbedingungen des Kartendienstes";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterParent;
			MinimizeBox = MaximizeBox = ShowInTaskbar = false;
			ClientSize = new Size(500, 330);
			int y = 10;
			// Each triple holds the label, the shown text and the box name. Rows are 93 pixels
			// apart, so the last box ends at 196 + 18 + 65 = 279, above the buttons at 295.
			foreach (string[] text in new[] { new[] { "Gebühren:", fees, "textBoxFees" }, new[] { "Beschreibung:", theAbstract, "textBoxAbstract" }, new[] { "Zugriffsbeschränkungen:", accessConstraints, "textBoxAccessConstraints" } })
			{
				Controls.Add(new Label { Text = text[0], Location = new Point(10, y), AutoSize = true });
				Controls.Add(new TextBox { Name = text[2], Text = text[1], ReadOnly = true, Multiline = true, ScrollBars = ScrollBars.Vertical, Location = new Point(10, y + 18), Size = new Size(480, 65) });
				y += 93;
			}
			Button buttonOk = new Button { Name = "buttonOk", Text = "Akzeptieren", DialogResult = DialogResult.OK, Location = new Point(320, 295) };
			Button buttonCancel = new Button { Name = "buttonCancel", Text = "Ablehnen", DialogResult = DialogResult.Cancel, Location = new Point(410, 295) };
			Controls.AddRange(new Control[] { buttonOk, buttonCancel });
			AcceptButton = buttonOk;
			CancelButton = buttonCancel;
		}
	}
}
