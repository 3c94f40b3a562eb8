// Stand-in for the CaltaZo host program (not part of this project): one main window with a menu
// strip, a map canvas, a profile panel and a status strip, and the element clients found beside it.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using SoldeVex.CaltaZo;
using SoldeVex.Windows.Utilities;

namespace CaltaZo
{
  public partial class MainForm : Form, IGpsElementServer
  {
    private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

    private readonly string m_crsName;
    private readonly RegistryEntry m_registryEntry = new RegistryEntry("CaltaZo");
    private readonly MenuStrip m_menuStrip = new MenuStrip();
    private readonly ToolStripMenuItem m_menuPlugins = new ToolStripMenuItem("&Plug-ins") { Name = "Plugins" };
    private readonly ToolStripStatusLabel m_statusLabel = new ToolStripStatusLabel { Spring = true, TextAlign = ContentAlignment.MiddleLeft };
    private readonly ComboBox m_trackSelect = new ComboBox { Dock = DockStyle.Top, DropDownStyle = ComboBoxStyle.DropDownList };
    private readonly List<IGpsElementClient> m_clients = new List<IGpsElementClient>();
    private GpsDataEditor m_editor;

    /// <summary>
    /// crsName: "UTM", "EPSG:3857" or "LAEA-Europe".
    /// </summary>
    public MainForm(string crsName)
    {
      m_crsName = crsName;
      Text = "CaltaZo";
      ClientSize = new Size(900, 650);

      ToolStripMenuItem menuFile = new ToolStripMenuItem("&Datei") { Name = "Datei" };
      menuFile.DropDownItems.Add(new ToolStripMenuItem("Ö&ffnen...", null, (s, e) => AskAndOpen()) { Name = "Oeffnen" });
      menuFile.DropDownItems.Add(new ToolStripMenuItem("&Speichern...", null, (s, e) => AskAndSave()) { Name = "Speichern" });
      menuFile.DropDownItems.Add(new ToolStripMenuItem("&Beenden", null, (s, e) => Close()));
      m_menuStrip.Items.AddRange(new ToolStripItem[] { menuFile, m_menuPlugins });

      Canvas = new MapCanvas { Dock = DockStyle.Fill, BackColor = Color.White };
      Canvas.Paint += OnCanvasPaint;
      Canvas.Resize += (s, e) => { if (m_editor != null) m_editor.CanvasSize = Canvas.ClientSize; RequestBackground(); };
      ProfilePanel = new MapCanvas { Dock = DockStyle.Fill, BackColor = Color.WhiteSmoke };
      ProfilePanel.Paint += OnProfilePaint;
      Panel profileArea = new Panel { Dock = DockStyle.Bottom, Height = 160 };
      profileArea.Controls.Add(ProfilePanel);
      profileArea.Controls.Add(m_trackSelect);
      m_trackSelect.SelectedIndexChanged += (s, e) => RefreshProfiles();
      StatusStrip statusStrip = new StatusStrip();
      statusStrip.Items.Add(m_statusLabel);
      Controls.AddRange(new Control[] { Canvas, profileArea, statusStrip, m_menuStrip });
      MainMenuStrip = m_menuStrip;

      List<Type> pluginTypes = PluginTypes();
      LoadClients(pluginTypes);
      LoadBackgroundProviders(pluginTypes);
      LoadDatabaseLinks(pluginTypes);
    }

    public MapCanvas Canvas { get; private set; }
    public MapCanvas ProfilePanel { get; private set; }
    public IList<IGpsElementClient> Clients { get { return m_clients; } }
    public string StatusBarText { get { return m_statusLabel.Text; } }

    /// <summary>
    /// Per client whose ProvidesProfileData is true for the selected track: its text, colour,
    /// decimal digits and one value per trackpoint.
    /// </summary>
    public List<Tuple<IGpsElementProfile, double[]>> Profiles { get; private set; } = new List<Tuple<IGpsElementProfile, double[]>>();

    #region Element clients

    /// <summary>
    /// The public classes in the DLLs beside the program.
    /// </summary>
    private static List<Type> PluginTypes()
    {
      var types = new List<Type>();
      foreach (string dll in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.dll").OrderBy(f => f))
      {
        try {
          types.AddRange(Assembly.LoadFrom(dll).GetExportedTypes().Where(t => t.IsClass && !t.IsAbstract));
        } catch (Exception ex) {
          log.Debug(dll, ex);
        }
      }
      return types;
    }

    private void LoadClients(List<Type> pluginTypes)
    {
      foreach (Type type in pluginTypes.Where(t => typeof(IGpsElementClient).IsAssignableFrom(t)))
      {
        IGpsElementClient client = (IGpsElementClient)Activator.CreateInstance(type);
        if (!client.Inititialize(this))
          continue;
        m_clients.Add(client);
        bool fAddToMainMenu = true;
        ToolStripMenuItem menu = (client is IGpsElementClient2) ? ((IGpsElementClient2)client).GetToolStripMenu(ref fAddToMainMenu) : ToToolStrip(client.GetMenu(ref fAddToMainMenu));
        if (menu != null)
        {
          if (fAddToMainMenu)
            m_menuStrip.Items.Add(menu);
          else
            m_menuPlugins.DropDownItems.Add(menu);
        }
      }
    }

    /// <summary>
    /// A classic menu item as a tool strip item: a click on it clicks the classic one.
    /// </summary>
    private static ToolStripMenuItem ToToolStrip(MenuItem menuItem)
    {
      if (menuItem == null)
        return null;
      ToolStripMenuItem item = new ToolStripMenuItem(menuItem.Text) { Name = menuItem.Name };
      if (menuItem.MenuItems.Count == 0)
        item.Click += (s, e) => menuItem.PerformClick();
      foreach (MenuItem child in menuItem.MenuItems)
        item.DropDownItems.Add(ToToolStrip(child));
      return item;
    }

    #endregion

    #region IGpsElementServer

    public RegistryEntry GpsRegistryEntry { get { return m_registryEntry; } }

    public IGpsDataEditor IGpsDataEditor { get { return m_editor; } }

    public List<GpsWaypoint> GpsWaypoints()
    {
      return m_editor == null ? new List<GpsWaypoint>() : m_editor.Waypoints;
    }

    public List<GpsTrack> GpsTracks()
    {
      return m_editor == null ? new List<GpsTrack>() : m_editor.Tracks;
    }

    public void SetStatusBarText(string text)
    {
      if (InvokeRequired)
        BeginInvoke(new Action<string>(SetStatusBarText), text);
      else
        m_statusLabel.Text = text;
    }

    #endregion

    #region Document

    public GpsDataEditor Editor { get { return m_editor; } }

    /// <summary>
    /// Shows a GPX document and hands each client's saved data back to it; returns how many of
    /// those a client took.
    /// </summary>
    public int OpenGpx(string xml)
    {
      List<KeyValuePair<string, string>> clientData;
      GpsDataEditor editor = GpxFile.Read(xml, m_crsName, out clientData);
      editor.CanvasSize = Canvas.ClientSize;
      editor.RedrawRequested += (s, e) => Canvas.Invalidate();
      editor.ProfilesRefreshRequested += (s, e) => RefreshProfiles();
      editor.BackgroundRefreshRequested += (s, e) => RequestBackground();
      m_editor = editor;
      FitExtent();
      int taken = clientData.Count(data => m_clients.Any(c => c.OnReadData(editor, data.Key, data.Value)));
      m_trackSelect.Items.Clear();
      m_trackSelect.Items.AddRange(editor.Tracks.Select(t => new ListBoxObject(t.Name, t)).ToArray());
      if (m_trackSelect.Items.Count > 0)
        m_trackSelect.SelectedIndex = 0;
      RefreshProfiles();
      RequestBackground();
      Canvas.Invalidate();
      SetStatusBarText(String.Format("{0} Wegpunkte, {1} Tracks", editor.Waypoints.Count, editor.Tracks.Count));
      return taken;
    }

    /// <summary>
    /// The document as GPX, with each client's OnWriteData text.
    /// </summary>
    public string SaveGpx()
    {
      var clientData = new List<KeyValuePair<string, string>>();
      foreach (IGpsElementClient client in m_clients)
      {
        string clientName;
        string data = client.OnWriteData(m_editor, out clientName);
        if (clientName != null)
          clientData.Add(new KeyValuePair<string, string>(clientName, data));
      }
      return GpxFile.Write(m_editor, clientData);
    }

    public void OpenFile(string path)
    {
      OpenGpx(File.ReadAllText(path));
      Text = "CaltaZo - " + Path.GetFileName(path);
    }

    private void AskAndOpen()
    {
      using (OpenFileDialog dlg = new OpenFileDialog { Filter = "GPX-Dateien|*.gpx" })
        if (dlg.ShowDialog(this) == DialogResult.OK)
          OpenFile(dlg.FileName);
    }

    private void AskAndSave()
    {
      if (m_editor == null)
        return;
      using (SaveFileDialog dlg = new SaveFileDialog { Filter = "GPX-Dateien|*.gpx" })
        if (dlg.ShowDialog(this) == DialogResult.OK)
          File.WriteAllText(dlg.FileName, SaveGpx());
    }

    /// <summary>
    /// Centres the map on the document's points at a scale that shows them all.
    /// </summary>
    private void FitExtent()
    {
      var points = m_editor.Waypoints.Cast<GpsPoint>().Concat(m_editor.Tracks.SelectMany(Trackpoints)).ToList();
      if (points.Count == 0)
        return;
      double minY = points.Min(p => p.Y), maxY = points.Max(p => p.Y), minX = points.Min(p => p.X), maxX = points.Max(p => p.X);
      m_editor.GpsCenter = new SoldeVex.Mathematics.Coordinates((minY + maxY) / 2, (minX + maxX) / 2);
      Size size = Canvas.ClientSize;
      double scale = 1.2 * Math.Max((maxY - minY) / Math.Max(1, size.Width), (maxX - minX) / Math.Max(1, size.Height)) / GpsDataEditor.MetresPerPixel;
      m_editor.GpsScaleNumber = Math.Max(1000, (int)Math.Ceiling(scale / 1000) * 1000);
    }

    private static IEnumerable<GpsPoint> Trackpoints(GpsTrack track)
    {
      for (GpsPoint p = track.FirstTrackpoint; p != null; p = p.Next)
        yield return p;
    }

    #endregion

    #region Painting

    /// <summary>
    /// The pixel of a point of the document on the canvas.
    /// </summary>
    public PointF ToPixel(GpsPoint p)
    {
      double mpp = m_editor.GpsScaleNumber * GpsDataEditor.MetresPerPixel;
      return new PointF((float)(Canvas.ClientSize.Width / 2.0 + (p.Y - m_editor.GpsCenter.Y) / mpp), (float)(Canvas.ClientSize.Height / 2.0 - (p.X - m_editor.GpsCenter.X) / mpp));
    }

    private void OnCanvasPaint(object sender, PaintEventArgs e)
    {
      GpsPaintManager paintManager = new GpsPaintManager(e.Graphics);
      foreach (IGpsElementClient client in m_clients)
        client.OnPaint(paintManager, true);
      PaintBackground(e.Graphics);
      if (m_editor != null)
      {
        foreach (GpsTrack track in m_editor.Tracks)
        {
          PointF[] pixels = Trackpoints(track).Select(ToPixel).ToArray();
          if (pixels.Length > 1)
            e.Graphics.DrawLines(new Pen(Color.Blue, 2), pixels);
        }
        foreach (GpsWaypoint waypoint in m_editor.Waypoints)
        {
          PointF pixel = ToPixel(waypoint);
          e.Graphics.FillRectangle(Brushes.Red, pixel.X - 3, pixel.Y - 3, 6, 6);
          e.Graphics.DrawString(waypoint.Name, Font, Brushes.Black, pixel.X + 4, pixel.Y - 6);
        }
      }
      foreach (IGpsElementClient client in m_clients)
        client.OnPaint(paintManager, false);
    }

    /// <summary>
    /// Asks every profile client for the selected track's values, and redraws the panel.
    /// </summary>
    public void RefreshProfiles()
    {
      Profiles = new List<Tuple<IGpsElementProfile, double[]>>();
      GpsTrack track = (m_trackSelect.SelectedItem as ListBoxObject)?.ItemObject as GpsTrack;
      if (track != null)
        foreach (IGpsElementProfile profile in m_clients.OfType<IGpsElementProfile>())
        {
          profile.GpsTrack = track;
          if (profile.ProvidesProfileData)
            Profiles.Add(Tuple.Create(profile, Trackpoints(track).Cast<GpsTrackpoint>().Select(profile.GetProfileData).ToArray()));
        }
      ProfilePanel.Invalidate();
    }

    private void OnProfilePaint(object sender, PaintEventArgs e)
    {
      Size size = ProfilePanel.ClientSize;
      int line = 0;
      foreach (var profile in Profiles.Where(p => p.Item2.Length > 1))
      {
        double max = Math.Max(1e-9, profile.Item2.Max());
        PointF[] pixels = profile.Item2.Select((v, i) => new PointF(i * (size.Width - 1f) / (profile.Item2.Length - 1), (float)(size.Height - 5 - v / max * (size.Height - 25)))).ToArray();
        e.Graphics.DrawLines(new Pen(profile.Item1.Color, 2), pixels);
        e.Graphics.DrawString(profile.Item1.Text + " (max. " + GpsUtilities.ToDecimal(max, profile.Item1.NumberOfDecimalDigits) + ")", Font, new SolidBrush(profile.Item1.Color), 5, 2 + 14 * line++);
      }
    }

    #endregion

    /// <summary>
    /// A panel that paints without flicker.
    /// </summary>
    public class MapCanvas : Panel
    {
      public MapCanvas()
      {
        DoubleBuffered = true;
        ResizeRedraw = true;
      }
    }
  }
}
