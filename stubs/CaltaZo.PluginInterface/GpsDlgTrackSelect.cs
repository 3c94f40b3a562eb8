// Stand-in for the plug-in API that the CaltaZo host ships (CaltaZo is not part of this project).
using System.Collections;
using System.Linq;
using System.Windows.Forms;

namespace SoldeVex.CaltaZo
{
  /// <summary>
  /// Lets the user pick tracks; GpsResult holds the checked ones after OK.
  /// </summary>
  public class GpsDlgTrackSelect : Form
  {
    private readonly CheckedListBox m_listBox = new CheckedListBox { Dock = DockStyle.Fill, CheckOnClick = true };

    public GpsDlgTrackSelect(ArrayList tracks)
    {
      Text = "Tracks auswählen";
      StartPosition = FormStartPosition.CenterParent;
      foreach (GpsTrack track in tracks)
        m_listBox.Items.Add(new SoldeVex.Windows.Utilities.ListBoxObject(track.Name, track));
      FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 35, FlowDirection = FlowDirection.RightToLeft };
      Button buttonCancel = new Button { Text = "Abbrechen", DialogResult = DialogResult.Cancel };
      Button buttonOK = new Button { Name = "OK", Text = "OK", DialogResult = DialogResult.OK };
      buttons.Controls.AddRange(new Control[] { buttonCancel, buttonOK });
      Controls.Add(m_listBox);
      Controls.Add(buttons);
      AcceptButton = buttonOK;
      CancelButton = buttonCancel;
    }

    public GpsTrack[] GpsResult
    {
      get { return m_listBox.CheckedItems.Cast<SoldeVex.Windows.Utilities.ListBoxObject>().Select(o => (GpsTrack)o.ItemObject).ToArray(); }
    }
  }
}
