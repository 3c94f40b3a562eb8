using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using CaltaZo;
using SoldeVex.OsmBackgroundPlus;
using SoldeVex.Utilities;
using Xunit;

namespace SoldeVex.Tests
{
  /// <summary>
  /// OSM-Plus (010) in the host, over the OSM NC provider (009) and the tile server provider (011).
  /// </summary>
  public class OsmPlusTests
  {
    private const string Guid = "210D12E1-67D2-4CC4-9D18-1246476DA07F";

    public OsmPlusTests()
    {
      // Constructing TileServerTests runs its setup: the map server is running and the elevation
      // cache variable is set.
      new TileServerTests();
      Ui.OsmEnvironment();
      // The render delay is cleared so a delay left by an earlier test does not slow the renderer.
      Environment.SetEnvironmentVariable("CALTAZO_RENDER_DELAY", null);
    }

    private static MainForm HostWithOsmPlus(string initialXmlData = null)
    {
      var registry = new SoldeVex.Windows.Utilities.RegistryEntry("CaltaZo");
      // The saved settings of the provider with this key and of the tile server provider are
      // removed as well, so the combined provider starts from defaults.
      registry.DeleteValue(@"Background\F12F60B4-43B1-493f-996D-DF25AD691F35");
      registry.DeleteValue(@"Background\" + TileServerTests.Guid);
      if (initialXmlData == null)
        registry.DeleteValue(@"Background\" + Guid);
      else
        registry.SetValue(@"Background\" + Guid, initialXmlData);
      MainForm host = HostTests.Host();
      Ui.MenuItem(host.MainMenuStrip, "Hintergrund", "OsmDatabasePlusHillshadingTiles").PerformClick();
      // The status bar text is shown as the failure message when no image arrives.
      Assert.True(Ui.WaitFor(() => host.BackgroundImage != null), host.StatusBarText);
      return host;
    }

    [Fact]
    public void MapHillshadingAndTextInOneImage()
    {
      MainForm host = HostWithOsmPlus();
      Assert.Equal(host.Canvas.ClientSize, host.BackgroundImage.Size);
      // The hillshading lies over the map's ground colour.
      Color pixel = ((Bitmap)host.BackgroundImage).GetPixel(150, 150);
      // The sampled pixel must be darker than the given ground colour, which shows that shading
      // was drawn over the map.
      Assert.True(pixel.GetBrightness() < Color.FromArgb(224, 238, 214).GetBrightness());
      Assert.Contains("Local PostgreSQL/PostGIS Database (Mapnik)", host.CopyrightLines);
      Assert.Contains("Höhen: NASA SRTM, PD License", host.CopyrightLines);
      Assert.Contains("Typ: OSM-Plus.", host.ToolTipText);
      Assert.Contains("Schummerung", host.ToolTipText);

      // The print file is deleted first, so its existence afterwards proves this print wrote it.
      File.Delete(host.PrintFile);
      host.PrintBackground();
      Assert.True(File.Exists(host.PrintFile), host.StatusBarText);
      host.ReleaseBackgroundProvider();
    }

    [Fact]
    public void TextLayerIsSwitchedOffAndKept()
    {
      MainForm host = HostWithOsmPlus();
      Assert.Equal("Die Anzeige von Texten kann vorübergehend ausgeschaltet werden. Sollen Texte angezeigt werden?",
        Ui.Run(() => Ui.MenuItem(host.MainMenuStrip, "Hintergrund", "Einstellungen").PerformClick(), null, "No").Single());
      // After the "No" answer, the provider's settings XML records the text layer as off.
      Assert.Contains("anzeigen=\"0\"", (string)MainForm.CallLate(host.BackgroundProvider, "IGpsBackgroundProviderAdditionalData", "GpsInitialXmlData"));
      host.ReleaseBackgroundProvider();
      // Releasing the provider writes its settings to the registry.
      Assert.Contains("anzeigen=\"0\"", host.GpsRegistryEntry.GetValue(@"Background\" + Guid, null));

      // A second host starts from the stored value and must read the switch back.
      MainForm again = HostWithOsmPlus(host.GpsRegistryEntry.GetValue(@"Background\" + Guid, null));
      Assert.Contains("anzeigen=\"0\"", (string)MainForm.CallLate(again.BackgroundProvider, "IGpsBackgroundProviderAdditionalData", "GpsInitialXmlData"));
      again.ReleaseBackgroundProvider();
    }

    [Fact]
    public void StopServerReachesTheRenderers()
    {
      MainForm host = HostWithOsmPlus();
      // A 30-second delay keeps the renderer processes alive long enough to be seen.
      Environment.SetEnvironmentVariable("CALTAZO_RENDER_DELAY", "30");
      var before = Renderers();
      host.RequestBackground();
      // The new request must start exactly two renderer processes that were not running before.
      Assert.True(Ui.WaitFor(() => Renderers().Except(before).Count() == 2, 10));
      var started = Renderers().Except(before).ToList();
      host.ReleaseBackgroundProvider();
      // After the release, none of the processes started by this request may remain within 10
      // seconds.
      Assert.True(Ui.WaitFor(() => !Renderers().Intersect(started).Any(), 10));
    }

    /// <summary>
    /// The processes running the renderer script.
    /// </summary>
    private static string[] Renderers()
    {
      // Each /proc entry's cmdline is searched for the script name. Entries without that file, or
      // processes that end while being read, throw and count as no match.
      return Directory.GetDirectories("/proc").Where(d =>
      {
        try { return File.ReadAllText(Path.Combine(d, "cmdline")).Contains("generate_caltazo_image.py"); }
        catch { return false; }
      }).ToArray();
    }

    /// <summary>
    /// Receives the composite, as the host's image callback does.
    /// </summary>
    public class Receiver
    {
      public Image Image;
      public string Xml;
      /// <summary>
      /// Count lets a test see whether a further composite was delivered.
      /// </summary>
      public int Count;

      public void Callback(Image image, object userdata, string xmlDocument)
      {
        Count++;
        Image = image;
        Xml = xmlDocument;
      }
    }

    private static Bitmap Filled(Color color)
    {
      Bitmap bitmap = new Bitmap(32, 32);
      using (Graphics g = Graphics.FromImage(bitmap))
        g.Clear(color);
      return bitmap;
    }

    private static string Copyright(string line)
    {
      return "<CaltaZoBackgroundProvider><Copyright><Screen><line>" + line + "</line></Screen><Printer><line>" + line + "</line></Printer></Copyright></CaltaZoBackgroundProvider>";
    }

    [Fact]
    public void CompositeRules()
    {
      var plus = new OsmDatabasePlusHillshadingTiles();
      var receiver = new Receiver();
      // CallLate registers the receiver's Callback by name through the provider's async interface.
      MainForm.CallLate(plus, "IGpsBackgroundProviderAsync", "GpsSetImageCallback", receiver, "Callback");
      Func<string, object> field = name => typeof(OsmDatabasePlusHillshadingTiles).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(plus);
      MethodInfo callback = typeof(OsmDatabasePlusHillshadingTiles).GetMethod("InternalImageCallback", BindingFlags.Instance | BindingFlags.NonPublic);
      // The table maps a request key to three image slots, one for each source.
      Hashtable imageList = (Hashtable)field("m_requestImages");
      imageList["100"] = new Pair<Image, string>[3];
      imageList["200"] = new Pair<Image, string>[3];
      // The first userdata element is the request key that the callback looks up in the table.
      object userdata = new object[] { "200", 7 };

      Bitmap text = Filled(Color.Transparent);
      using (Graphics g = Graphics.FromImage(text))
        g.FillRectangle(Brushes.Black, 8, 8, 8, 8);
      // Text and tiles arrive first. No composite is built yet, because the map is still missing.
      callback.Invoke(plus, new object[] { field("m_obpmOSMLocalText"), text, userdata, Copyright("Text") });
      callback.Invoke(plus, new object[] { field("m_obpmOSMTiles"), Filled(Color.FromArgb(128, 0, 0, 255)), userdata, Copyright("Kacheln") });
      Assert.Null(receiver.Image);
      callback.Invoke(plus, new object[] { field("m_obpmOSMLocal"), Filled(Color.Red), userdata, Copyright("Karte") });

      // Map under hillshading under text; the tiles' copyright joins the map's.
      Bitmap composite = (Bitmap)receiver.Image;
      Assert.Equal(Color.Black.ToArgb(), composite.GetPixel(12, 12).ToArgb());
      // Half-transparent blue over red gives a red and a blue component of about 128 each.
      Assert.InRange(composite.GetPixel(24, 24).R, 120, 135);
      Assert.InRange(composite.GetPixel(24, 24).B, 120, 135);
      Assert.Equal(new[] { "Karte", "Kacheln" }, System.Xml.Linq.XElement.Parse(receiver.Xml).Descendants("Screen").Single().Elements().Select(e => e.Value));
      // Completing request "200" removed the pending request "100" as well.
      Assert.False(imageList.ContainsKey("100"));

      // A late image of a request already cleaned up is disposed.
      Bitmap late = Filled(Color.Green);
      callback.Invoke(plus, new object[] { field("m_obpmOSMLocal"), late, new object[] { "100", 7 }, Copyright("spät") });
      // Reading Width of a disposed GDI+ Bitmap throws ArgumentException, which proves the late
      // image was disposed.
      Assert.Throws<ArgumentException>(() => late.Width);

      // With text off, a text image arriving after map and tiles builds no second composite.
      typeof(OsmDatabasePlusHillshadingTiles).GetField("m_fTexteAnzeigen", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(plus, false);
      imageList["300"] = new Pair<Image, string>[3];
      userdata = new object[] { "300", 8 };
      callback.Invoke(plus, new object[] { field("m_obpmOSMLocal"), Filled(Color.Red), userdata, Copyright("Karte") });
      callback.Invoke(plus, new object[] { field("m_obpmOSMTiles"), Filled(Color.Transparent), userdata, Copyright("Kacheln") });
      // With text off, map and tiles alone produce the second composite.
      Assert.Equal(2, receiver.Count);
      callback.Invoke(plus, new object[] { field("m_obpmOSMLocalText"), Filled(Color.Black), userdata, Copyright("Text") });
      Assert.Equal(2, receiver.Count);
    }

    [Fact]
    public void PrinterCallEndsAfterItsTimeLimit()
    {
      var plus = new OsmDatabasePlusHillshadingTiles();
      object rc = MainForm.CallLate(plus, "IGpsBackgroundProviderPrintAware", "GpsGetPrinterBitmap", "", new object[2], 0, 100, 100, 32, 5800000.0, 32500000.0, 5799000.0, 32501000.0);
      // The printer call returns a ReturnCode whose single message reports that the 20-second
      // limit was exceeded.
      Assert.Equal("Die Zeitbeschränkung von 20 Sekunden wurde überschritten.", ((ReturnCode)rc).Messages.Single());
    }
  }
}
