/*
 * Builds one demo form by hand and runs it. The list view gets columns whose Name and Tag hold a
 * type name, and its rows are then ordered by the datetime column. A label shows a colour and a
 * font turned into text and back. A panel of radio buttons is set and read through Tag values. A
 * button opens the date dialog and reports the choice.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using SoldeVex.Windows.Utilities;

namespace WindowsUtilitiesExample
{
  /// <summary>
  /// A window with a list view sorted by column type, colour and font text round trips, the
  /// date-time dialog and radio buttons chosen by tag.
  /// </summary>
  public static class Program
  {
    [STAThread]
    public static void Main()
    {
      Form form = new Form { Text = "SoldeVex.Windows.Utilities", ClientSize = new Size(620, 330) };

      ListView listView = new ListView { View = View.Details, FullRowSelect = true, Bounds = new Rectangle(10, 10, 600, 150) };
      foreach (string tag in new[] { "string", "int", "double", "datetime", "datetime/string" })
        listView.Columns.Add(new ColumnHeader { Text = tag, Name = tag, Tag = tag, Width = 115 });
      listView.Items.Add(new ListViewItem(new[] { "Bern", "12", "3.5", "2024-05-01 10:00", "1/5/2024 10:00" }));
      listView.Items.Add(new ListViewItem(new[] { "Aarau", "7", "12.25", "2023-12-24 18:30", "24/12/2023 18:30" }));
      // The last column holds day-first dates without leading zeros, e.g. 1/5/2024 for the first
      // of May.
      listView.Items.Add(new ListViewItem(new[] { "Chur", "100", "-1", "2025-01-31 08:15", "31/1/2025 8:15" }));
      ListViewColumnSort columnSort = new ListViewColumnSort(listView);
      columnSort.OrderByColumn("datetime", 0);

      string colorText = Colors.ToString(Color.Orange);
      string fontText = FormUtilities.GetFont(new Font("Arial", 9.75f, FontStyle.Bold));
      Label label = new Label { Bounds = new Rectangle(10, 170, 600, 40),
        Text = "Farbe: " + colorText + " -> " + Colors.ToColor(colorText) + Environment.NewLine +
               "Schrift: " + fontText + " -> " + FormUtilities.GetFont(fontText) };

      Panel panel = new Panel { Bounds = new Rectangle(10, 215, 300, 60) };
      panel.Controls.Add(new RadioButton { Text = "Karte", Tag = "map", Bounds = new Rectangle(0, 0, 140, 25) });
      panel.Controls.Add(new RadioButton { Text = "Luftbild", Tag = "aerial", Bounds = new Rectangle(0, 30, 140, 25) });
      FormUtilities.RadioButtonFromTag(panel, "aerial");

      Button button = new Button { Text = "Datum...", Bounds = new Rectangle(10, 290, 100, 28) };
      button.Click += (sender, e) =>
      {
        // Only a non-null result, i.e. a chosen date, leads to the info message.
        DateTime? dateTime = FormUtilities.DateTimeDialog(form, DateTime.Now, "Zeitpunkt wählen:");
        if (dateTime.HasValue)
          FormUtilities.Info(form, "Gewählt: " + dateTime.Value + ", Auswahl: " + FormUtilities.RadioButtonToTag(panel));
      };

      form.Controls.AddRange(new Control[] { listView, label, panel, button });
      Application.Run(form);
    }
  }
}
