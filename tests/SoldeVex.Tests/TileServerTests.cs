/*
 * Tests the tile server provider inside the host, and its configuration and tile arithmetic
 * directly. The constructor makes sure the map server is running and the elevation cache directory
 * and variable exist. HostWith stores a settings XML, starts the host at scale 10000 and waits for
 * the first image. Refresh pushes new settings through GpsInitialXmlData and waits for a new image
 * object, and Painted counts non-transparent pixels so images can be compared. The cases cover
 * online loading with offline reuse of the cache, the hillshading overlay, contour lines, the
 * settings dialog, the configuration file and the zoom and tile numbers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using CaltaZo;
using SoldeVex.TileServerBackgroundProvider;
using Xunit;

namespace SoldeVex.Tests
{
  /// <summary>
  /// The tile server provider (011) in the host, with the map server and TalnoVio stand-ins.
  /// </summary>
  public class TileServerTests
  {
    public const string Guid = "B198D0EE-241D-4AD6-A291-D0BC9AC23A24";
    /// <summary>
    /// The same path appears as the CALTAZO_GTS_CACHE value read in ConfigurationRules.
    /// </summary>
    private const string CacheDirectory = "/tmp/caltazo/gts-cache";

    public TileServerTests()
    {
      Ui.MapServerRunning();
      Directory.CreateDirectory("/tmp/caltazo/srtm");
      Environment.SetEnvironmentVariable("CALTAZO_SRTM_CACHE", "/tmp/caltazo/srtm");
    }

    public static MainForm HostWith(string initialXmlData)
    {
      new SoldeVex.Windows.Utilities.RegistryEntry("CaltaZo").SetValue(@"Background\" + Guid, initialXmlData);
      MainForm host = HostTests.Host();
      host.Editor.GpsScaleNumber = 10000;
      Ui.MenuItem(host.MainMenuStrip, "Hintergrund", "TileServerBackgroundProviderNC").PerformClick();
      Assert.True(Ui.WaitFor(() => host.BackgroundImage != null), host.StatusBarText);
      return host;
    }

    private static Image Refresh(MainForm host, string initialXmlData)
    {
      Image previous = host.BackgroundImage;
      MainForm.CallLate(host.BackgroundProvider, "IGpsBackgroundProviderAdditionalData", "GpsInitialXmlData", initialXmlData);
      host.RequestBackground();
      // A new image object must arrive. Comparing references avoids reading the old one again.
      Assert.True(Ui.WaitFor(() => host.BackgroundImage != previous), host.StatusBarText);
      return host.BackgroundImage;
    }

    private static int Painted(Image image)
    {
      Bitmap bitmap = (Bitmap)image;
      int count = 0;
      // Only every seventh pixel in each direction is sampled, so counts are comparable only
      // between images of the same size.
      for (int x = 0; x < bitmap.Width; x += 7)
        for (int y = 0; y < bitmap.Height; y += 7)
          if (bitmap.GetPixel(x, y).A > 0)
            count++;
      return count;
    }

    [Fact]
    public void TilesOnlineThenOfflineFromTheCacheWithCopyright()
    {
      // The cache is cleared so that any PNG found afterwards must have been written by this
      // online load.
      if (Directory.Exists(CacheDirectory))
        Directory.Delete(CacheDirectory, true);
      MainForm host = HostWith("<TileServer online=\"true\"><maps>1</maps></TileServer>");
      // Cached tiles are stored under a folder named after the map id, "1" here.
      Assert.True(Directory.EnumerateFiles(Path.Combine(CacheDirectory, "1"), "*.png", SearchOption.AllDirectories).Any());
      int online = Painted(host.BackgroundImage);
      Assert.Equal(host.Canvas.ClientSize, host.BackgroundImage.Size);
      Assert.True(online > 0);
      Assert.Equal("(c) {OpenStreetMap{http://www.openstreetmap.org/copyright}} contributors " + DateTime.Today.Year, host.CopyrightLines.Single());

      // Offline, the cache must yield exactly the same painted pixels as the online load.
      Assert.Equal(online, Painted(Refresh(host, "<TileServer online=\"false\"><maps>1</maps></TileServer>")));
      Directory.Delete(CacheDirectory, true);
      // Once the cache is gone, offline drawing paints nothing and does not create the cache
      // folder again.
      Assert.Equal(0, Painted(Refresh(host, "<TileServer online=\"false\"><maps>1</maps></TileServer>")));
      Assert.False(Directory.Exists(CacheDirectory));
      host.ReleaseBackgroundProvider();
    }

    [Fact]
    public void HillshadingOverlayComesFromTalnoVio()
    {
      MainForm host = HostWith("<TileServer online=\"true\"><maps>1</maps></TileServer>");
      Color plain = ((Bitmap)host.BackgroundImage).GetPixel(100, 100);
      // The maps value is a comma-separated list of ids. Adding 8080 to map 1 must darken the
      // sampled pixel.
      Bitmap shaded = (Bitmap)Refresh(host, "<TileServer online=\"true\"><maps>1,8080</maps></TileServer>");
      Assert.True(shaded.GetPixel(100, 100).GetBrightness() < plain.GetBrightness());
      Assert.Contains("Höhen: NASA SRTM, PD License", host.CopyrightLines);
      Assert.Contains("<line>Schummerung</line>", (string)MainForm.CallLate(host.BackgroundProvider, "IGpsProgramInformation", "GpsXmlData"));
      host.ReleaseBackgroundProvider();
    }

    [Fact]
    public void ContourLinesNeedTheirOwnInstance()
    {
      var manager = new TileServerElevationManager();
      // Connect comes before any retrieval. The arguments are the zoom and the tile x and y, and
      // at zoom 11, x = 1100 is the tile of longitude 13.405 in ZoomAndTileNumbers.
      manager.Connect();
      Assert.NotNull(manager.RetrieveContourLinesBitmap(11, 1100, 700));
      // A contour instance without the second interface gives no tiles; hillshading still does.
      object contourLines = typeof(TileServerElevationManager).GetField("m_contourLines", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(manager);
      // Setting the public field to null takes the second interface away from the contour
      // instance.
      contourLines.GetType().GetField("DigitalElevationInterfaceType").SetValue(contourLines, null);
      Assert.Null(manager.RetrieveContourLinesBitmap(11, 1100, 700));
      Assert.NotNull(manager.RetrieveHillshadedBitmap(11, 1100, 700));
    }

    [Fact]
    public void MapsAreChosenInTheDialogAndKept()
    {
      MainForm host = HostWith("<TileServer online=\"true\"><maps>1</maps></TileServer>");
      Ui.Run(() => Ui.MenuItem(host.MainMenuStrip, "Hintergrund", "Einstellungen").PerformClick(), dialog =>
      {
        ListView baseMaps = (ListView)dialog.Controls.Find("listViewBasiskarten", true).Single();
        ListView overlays = (ListView)dialog.Controls.Find("listViewOverlays", true).Single();
        // The third subitem of each base map row holds the map's name.
        Assert.Equal(new[] { "OSM Standard", "Topografisch" }, baseMaps.Items.Cast<ListViewItem>().Select(i => i.SubItems[2].Text));
        Assert.True(baseMaps.Items[0].Checked);
        Assert.Equal(3, overlays.Items.Count);
        overlays.Items[0].Checked = true;
        ((RadioButton)dialog.Controls.Find("radioButtonOffline", true).Single()).Checked = true;
        dialog.DialogResult = DialogResult.OK;
      });
      // Ticking the first overlay and choosing offline yields maps "1,8080" with online off.
      Assert.Equal("<TileServer online=\"false\"><maps>1,8080</maps></TileServer>", MainForm.CallLate(host.BackgroundProvider, "IGpsBackgroundProviderAdditionalData", "GpsInitialXmlData"));
      host.ReleaseBackgroundProvider();
      // Releasing the provider writes the same XML to the registry.
      Assert.Equal("<TileServer online=\"false\"><maps>1,8080</maps></TileServer>", host.GpsRegistryEntry.GetValue(@"Background\" + Guid, null));
    }

    [Fact]
    public void ConfigurationRules()
    {
      var configuration = new TileServerConfiguration();
      // GetValue returns the second argument when a key is missing. "Maps" yields two arrays, and
      // every map in the first is a base map.
      var lists = (List<TileServerMap[]>)configuration.GetValue("Maps", null);
      Assert.Equal(2, lists.Count);
      Assert.All(lists[0], m => Assert.True(m.IsBaseMap));
      TileServerMap osm = lists[0][0], topo = lists[0][1];
      Assert.Equal("Kartendaten: OpenStreetMap contributors, " + DateTime.Today.ToString("MMMM") + " " + DateTime.Today.Year, osm.Copyright.Second.Single());
      Assert.Equal(new[] { "Topografische Karte", "Testdienst" }, topo.Copyright.First);
      Assert.Same(topo.Copyright.First, topo.Copyright.Second);
      Assert.Equal("5-16", topo.Zoom);
      Assert.Equal("Die Standardkarte von OpenStreetMap.", ((Hashtable)configuration.GetValue("Bemerkungen", null))["1"]);
      Assert.Equal("/tmp/caltazo/gts-cache", configuration.GetValue("CALTAZO_GTS_CACHE", null));
      // "Zoom" is not configured, so the default 7 comes back.
      Assert.Equal(7, configuration.GetValue("Zoom", 7));

      string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TileServerConfiguration.xml");
      // With the configuration file moved away, the default is returned instead of an exception
      // being thrown. finally moves the file back for the other tests.
      File.Move(file, file + ".away");
      try
      {
        Assert.Equal("keine", new TileServerConfiguration().GetValue("Maps", "keine"));
      }
      finally
      {
        File.Move(file + ".away", file);
      }
    }

    [Fact]
    public void ZoomAndTileNumbers()
    {
      var map = new TileServerMap();
      map.SetZoom("5-17");
      // A single level given after a range leaves the range "5-17" in place.
      map.SetZoom("5");
      Assert.Equal("5-17", map.Zoom);
      // At zoom 11 there are 2048 columns: (13.405 + 180) / 360 · 2048 ≈ 1100.3, which gives 1100.
      Assert.Equal(1100, TileServerBackgroundProviderNC.TileX(13.405, 11));
      Assert.Equal(671, TileServerBackgroundProviderNC.TileY(52.52, 11));
      // TileLon gives the tile's western edge, so a tiny step east stays in tile 17601.
      Assert.Equal(17601, TileServerBackgroundProviderNC.TileX(TileServerBackgroundProviderNC.TileLon(17601, 15) + 1e-9, 15));
      // TileLat gives the northern edge, so a tiny step south stays in row 10746.
      Assert.Equal(10746, TileServerBackgroundProviderNC.TileY(TileServerBackgroundProviderNC.TileLat(10746, 15) - 1e-9, 15));
      // 2.39 m per pixel at 0° is zoom 16; at 60° zoom 15; bounded by the map's range.
      Assert.Equal(16, TileServerBackgroundProviderNC.Zoom(map, 2.39, 0));
      Assert.Equal(15, TileServerBackgroundProviderNC.Zoom(map, 2.39, 60));
      // A very coarse resolution is clamped to the lowest zoom of the map's range, 5.
      Assert.Equal(5, TileServerBackgroundProviderNC.Zoom(map, 100000, 0));
    }
  }
}
