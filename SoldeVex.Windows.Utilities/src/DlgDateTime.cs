/*
 * A fixed-size modal dialog for one date and time. The constructor builds and places every
 * control. The caller shows it and then reads DateTime. OK and Abbrechen close the dialog through
 * their DialogResult, so no click handlers are needed.
 */
using System;
using System.Windows.Forms;

namespace SoldeVex.Windows.Utilities
{
  /// <summary>
  /// Asks for a date and time: a picker, the hint, OK and Abbrechen.
  /// </summary>
  public class DlgDateTime : Form
  {
    private readonly DateTimePicker m_dateTimePicker = new DateTimePicker();

    public DlgDateTime(DateTime? start, string hint)
    {
      Text = "Datum und Uhrzeit";
      FormBorderStyle = FormBorderStyle.FixedDialog;
      StartPosition = FormStartPosition.CenterParent;
      MinimizeBox = MaximizeBox = ShowInTaskbar = false;
      ClientSize = new System.Drawing.Size(300, 110);

      Label label = new Label { Text = hint, Location = new System.Drawing.Point(10, 10), Size = new System.Drawing.Size(280, 20) };
      m_dateTimePicker.Format = DateTimePickerFormat.Custom;
      // Day-first format with seconds, e.g. 01.05.2024 10:00:00.
      m_dateTimePicker.CustomFormat = "dd.MM.yyyy HH:mm:ss";
      m_dateTimePicker.Location = new System.Drawing.Point(10, 35);
      m_dateTimePicker.Width = 280;
      // Without a start value the picker opens at the current time.
      m_dateTimePicker.Value = start ?? DateTime.Now;
      Button buttonOK = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new System.Drawing.Point(130, 75) };
      Button buttonCancel = new Button { Text = "Abbrechen", DialogResult = DialogResult.Cancel, Location = new System.Drawing.Point(215, 75) };
      Controls.AddRange(new Control[] { label, m_dateTimePicker, buttonOK, buttonCancel });
      AcceptButton = buttonOK;
      CancelButton = buttonCancel;
    }

    public DateTime DateTime
    {
      // Returns the picker's value whichever button closed the dialog, so callers check the dialog
      // result first.
      get { return m_dateTimePicker.Value; }
    }
  }
}
