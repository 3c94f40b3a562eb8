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
    public static List<string> Run(Action action, Action<Form> handler = null, string answer = null)
    {
      var messages = new List<string>();
      var seen = new HashSet<Form>();
      DateTime end = DateTime.Now.AddSeconds(30);
      using (Timer timer = new Timer { Interval = 50 })
      {
        timer.Tick += (s, e) =>
        {
          // A dialog still open after 30 s ends the run instead of hanging it.
          if (DateTime.Now > end)
            foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
              form.DialogResult = DialogResult.Abort;
          foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Modal && f.Visible && seen.Add(f)).ToList())
          {
            FieldInfo text = form.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
            if (text != null)
            {
              messages.Add((string)text.GetValue(form));
              Button button = form.Controls.OfType<Button>().FirstOrDefault(b => b.Text.Replace("&", "") == answer);
              if (button != null)
                button.PerformClick();
              else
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

    /// <summary>
    /// Lets the window's messages through until condition holds or the time is up.
    /// </summary>
    public static bool WaitFor(Func<bool> condition, int seconds = 20)
    {
      DateTime end = DateTime.Now.AddSeconds(seconds);
      while (!condition() && DateTime.Now < end)
      {
        Application.DoEvents();
        System.Threading.Thread.Sleep(20);
      }
      return condition();
    }

    /// <summary>
    /// A folder of this repository (stubs/osm, ...), found above the test's folder.
    /// </summary>
    public static string Repo(string folder)
    {
      string dir = AppDomain.CurrentDomain.BaseDirectory;
      while (!System.IO.File.Exists(System.IO.Path.Combine(dir, "SoldeVex.sln")))
        dir = System.IO.Path.GetDirectoryName(dir.TrimEnd('/'));
      return System.IO.Path.Combine(dir, folder);
    }

    private static readonly Lazy<bool> s_mapServer = new Lazy<bool>(() => new MapServer.MapServer(8480).Start());

    /// <summary>
    /// The map server stand-in on port 8480, started once, as the start script does.
    /// </summary>
    public static void MapServerRunning()
    {
      Assert.True(s_mapServer.Value || new System.Net.Sockets.TcpClient("127.0.0.1", 8480).Connected);
    }

    /// <summary>
    /// The environment the start script sets for the OSM stand-in: CALTAZO_OSM_PATH, its bin on
    /// PATH and TEMP ending in "/".
    /// </summary>
    public static void OsmEnvironment()
    {
      Environment.SetEnvironmentVariable("CALTAZO_OSM_PATH", Repo("stubs/osm"));
      string path = Environment.GetEnvironmentVariable("PATH");
      if (!path.Contains(Repo("stubs/osm/bin")))
        Environment.SetEnvironmentVariable("PATH", Repo("stubs/osm/bin") + ":" + path);
      System.IO.Directory.CreateDirectory("/tmp/caltazo-tests/");
      Environment.SetEnvironmentVariable("TEMP", "/tmp/caltazo-tests/");
      System.IO.Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData));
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
