using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SoldeVex.Tests
{
  /// <summary>
  /// Runs an action on the test's thread and answers every modal window it opens meanwhile: the
  /// handler gets the window (default: close it); the texts of message boxes are collected.
  /// </summary>
  public static class Ui
  {
    public static List<string> Run(Action action, Action<Form> handler = null)
    {
      var messages = new List<string>();
      var seen = new HashSet<Form>();
      using (Timer timer = new Timer { Interval = 50 })
      {
        timer.Tick += (s, e) =>
        {
          foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Modal && f.Visible && seen.Add(f)).ToList())
          {
            FieldInfo text = form.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
            if (text != null)
            {
              messages.Add((string)text.GetValue(form));
              form.Close();
            }
            else if (handler != null)
              handler(form);
            else
              form.Close();
          }
        };
        timer.Start();
        action();
      }
      return messages;
    }

    public static ToolStripMenuItem MenuItem(ToolStrip strip, params string[] names)
    {
      ToolStripItemCollection items = strip.Items;
      ToolStripMenuItem item = null;
      foreach (string name in names)
      {
        item = items.OfType<ToolStripMenuItem>().First(i => i.Name == name || i.Text.Replace("&", "") == name);
        items = item.DropDownItems;
      }
      return item;
    }
  }
}
