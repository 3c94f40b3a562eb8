using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using CaltaZo;
using Xunit;

namespace SoldeVex.Tests
{
  /// <summary>
  /// The OSM provider (009) in the host, with the renderer stand-in of stubs/osm.
  /// </summary>
  public class OsmProviderTests
  {
    private const string NcGuid = "F12F60B4-43B1-493f-996D-DF25AD691F35";

    public OsmProviderTests()
    {
      Ui.OsmEnvironment();
      // The render delay is cleared so a delay set by StopServerEndsARunningRenderer does not
      // carry over.
      Environment.SetEnvironmentVariable("CALTAZO_RENDER_DELAY", null);
    }

    public static MainForm HostWith(string providerName, string crsName = "UTM", string initialXmlData = null)
    {
      var registry = new SoldeVex.Windows.Utilities.RegistryEntry("CaltaZo");
      if (initialXmlData != null)
        registry.SetValue(@"Background\" + NcGuid, initialXmlData);
      else
        registry.DeleteValue(@"Background\" + NcGuid);
      MainForm host = HostTests.Host(HostTests.Gpx, crsName);
      Ui.MenuItem(host.MainMenuStrip, "Hintergrund", providerName).PerformClick();
      return host;
    }

    public static string Layer(string layer)
    {
      // Builds a settings XML that selects a single layer.
      return "<OsmBackgroundProvider><Temp><Layers><layer>" + layer + "</layer></Layers></Temp></OsmBackgroundProvider>";
    }

    [Theory]
    [InlineData("OsmBackgroundProviderNC", "UTM")]
    [InlineData("OsmBackgroundProviderNC", "EPSG:3857")]
    [InlineData("OsmBackgroundProvider", "UTM")]
    public void MapsFromTheRendererWithCopyright(string providerName, string crsName)
    {
      MainForm host = HostWith(providerName, crsName);
      Assert.True(Ui.WaitFor(() => host.BackgroundImage != null), host.StatusBarText);
      Assert.Equal(host.Canvas.ClientSize, host.BackgroundImage.Size);
      // Pixel (1,1) must show the renderer's ground colour, and the image must fill the canvas.
      Assert.Equal(Color.FromArgb(242, 239, 233).ToArgb(), ((Bitmap)host.BackgroundImage).GetPixel(1, 1).ToArgb());
      Assert.Equal("Local PostgreSQL/PostGIS Database (Mapnik)", host.CopyrightLines[0]);
      host.ReleaseBackgroundProvider();
    }

    [Theory]
    [InlineData("GRUNDRISS", 10000, "osm-imposm3-city.xml")]
    [InlineData("TEXT", 10000, "osm-imposm3-city_text.xml")]
    [InlineData("TEXT", 100000, "osm-imposm3-region_text.xml")]
    public void LayerChoosesTheImposmStyleByScale(string layer, int scale, string style)
    {
      MainForm host = HostWith("OsmBackgroundProviderNC", "UTM", Layer(layer));
      // The first image comes at the default scale. Then the scale is changed and a new image
      // object is awaited, so the style tested belongs to the new scale.
      Ui.WaitFor(() => host.BackgroundImage != null);
      host.Editor.GpsScaleNumber = scale;
      host.RequestBackground();
      Image first = host.BackgroundImage;
      Assert.True(Ui.WaitFor(() => host.BackgroundImage != first), host.StatusBarText);
      // The provider's response XML names the style file it rendered in its OsmFile element.
      string osmFile = System.Xml.Linq.XElement.Parse(host.BackgroundResponse).Element("OsmFile").Value;
      Assert.Contains(style, osmFile);
      if (layer == "TEXT")
        // Text is drawn on a ground that turns transparent.
        Assert.Equal(0, ((Bitmap)host.BackgroundImage).GetPixel(1, 1).A);
      if (style.EndsWith("region_text.xml"))
      {
        // That style says text_status "off": a copy saying "on" is rendered.
        Assert.Equal(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), Path.GetDirectoryName(osmFile));
        Assert.Contains("<!ENTITY text_status \"on\">", File.ReadAllText(osmFile));
      }
      host.ReleaseBackgroundProvider();
    }

    [Fact]
    public void PrinterBitmapAndProgramInformation()
    {
      MainForm host = HostWith("OsmBackgroundProviderNC");
      Assert.Contains("Typ: OSM.", host.ToolTipText);
      File.Delete(host.PrintFile);
      // Printing is tried first through the menu with a valid environment.
      Ui.MenuItem(host.MainMenuStrip, "Hintergrund", "Drucken").PerformClick();
      Assert.True(Ui.WaitFor(() => File.Exists(host.PrintFile)), host.StatusBarText);
      // Without CALTAZO_OSM_PATH, and then with a path that does not exist, printing stops with a
      // status message naming the variable.
      Environment.SetEnvironmentVariable("CALTAZO_OSM_PATH", null);
      host.PrintBackground();
      Assert.Equal("Drucken: Die Umgebungsvariable CALTAZO_OSM_PATH ist nicht gesetzt!", host.StatusBarText);
      Environment.SetEnvironmentVariable("CALTAZO_OSM_PATH", "/nowhere");
      host.PrintBackground();
      Assert.Equal("Drucken: Umgebungsvariable CALTAZO_OSM_PATH zeigt auf einen falschen Pfad: /nowhere", host.StatusBarText);
      host.ReleaseBackgroundProvider();
    }

    [Fact]
    public void RendererThatCannotStartReachesTheErrorCallback()
    {
      MainForm host = HostWith("OsmBackgroundProviderNC");
      Ui.WaitFor(() => host.BackgroundImage != null);
      string path = Environment.GetEnvironmentVariable("PATH");
      // With PATH pointing nowhere, the renderer cannot be found. A non-empty status bar shows
      // that the error reached the host.
      Environment.SetEnvironmentVariable("PATH", "/nowhere");
      try
      {
        host.SetStatusBarText("");
        host.RequestBackground();
        Assert.True(Ui.WaitFor(() => host.StatusBarText != ""));
      }
      finally
      {
        // PATH is restored in finally, so the tests that follow still find the renderer.
        Environment.SetEnvironmentVariable("PATH", path);
      }
      host.ReleaseBackgroundProvider();
    }

    [Fact]
    public void TalkativeRendererAndPathsWithSpaces()
    {
      // A renderer that writes more to stdout than a pipe holds, and a TEMP whose path has a space.
      string folder = "/tmp/caltazo tests/";
      Directory.CreateDirectory(folder + "bin");
      // The wrapper writes 300000 bytes to stdout before running python3. An image comes only if
      // that output is read while the renderer runs.
      File.WriteAllText(folder + "bin/python.exe", "#!/bin/sh\nhead -c 300000 /dev/zero | tr '\\0' x\nexec python3 \"$@\"\n");
      System.Diagnostics.Process.Start("chmod", "+x \"" + folder + "bin/python.exe\"").WaitForExit();
      string path = Environment.GetEnvironmentVariable("PATH");
      Environment.SetEnvironmentVariable("PATH", folder + "bin:" + path);
      // TEMP is set to a folder whose name has a space, so file paths handed to the renderer
      // contain one.
      Environment.SetEnvironmentVariable("TEMP", folder);
      try
      {
        MainForm host = HostWith("OsmBackgroundProviderNC");
        Assert.True(Ui.WaitFor(() => host.BackgroundImage != null), host.StatusBarText);
        Assert.Equal(Color.FromArgb(242, 239, 233).ToArgb(), ((Bitmap)host.BackgroundImage).GetPixel(1, 1).ToArgb());
        host.ReleaseBackgroundProvider();
      }
      finally
      {
        Environment.SetEnvironmentVariable("PATH", path);
      }
    }

    [Fact]
    public void StopServerEndsARunningRenderer()
    {
      MainForm host = HostWith("OsmBackgroundProviderNC");
      Ui.WaitFor(() => host.BackgroundImage != null);
      Environment.SetEnvironmentVariable("CALTAZO_RENDER_DELAY", "30");
      host.SetStatusBarText("");
      host.RequestBackground();
      // The one-second wait lets the delayed renderer start before the stop.
      System.Threading.Thread.Sleep(1000);
      DateTime stopped = DateTime.Now;
      host.ReleaseBackgroundProvider();
      // The status text "File does not exist" must appear within 10 seconds, far short of the
      // 30-second delay, which shows that the renderer was ended instead of finishing.
      Assert.True(Ui.WaitFor(() => host.StatusBarText.StartsWith("File does not exist"), 10));
      Assert.True(DateTime.Now - stopped < TimeSpan.FromSeconds(10));
    }

    [Theory]
    [InlineData(null, "500000.00, 5000000.00, 510000.00, 5010000.00", "+proj=utm +zone=32 +ellps=GRS80 +datum=WGS84 +over")]
    [InlineData(33, "-500000.00, 5000000.00, -490000.00, 5010000.00", "+proj=utm +zone=33 +ellps=GRS80 +datum=WGS84 +over")]
    public void BboxAndProjectionForUtm(int? zone, string bbox, string projection)
    {
      // OsmBackgroundProviderService is reached by name through the provider's assembly, since the
      // test refers to it only as a string.
      Type service = typeof(SoldeVex.CaltaZo.OsmBackground.OsmBackgroundProvider).Assembly.GetType("SoldeVex.CaltaZo.OsmBackground.OsmBackgroundProviderService");
      // The arguments are the zone (null lets the coordinates choose), the four corner values and
      // two out slots for the projection string and the bbox.
      object[] args = { zone, 32500000.0, 5000000.0, 32510000.0, 5010000.0, null, null };
      // Passing true to Activator.CreateInstance allows a non-public constructor.
      service.GetMethod("computeRequestKoordinateAndProj", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Activator.CreateInstance(service, true), args);
      Assert.Equal(projection, args[5]);
      // With no zone, the leading 32 of the Y values picks zone 32, and 32500000 - 32000000 gives
      // 500000. With zone 33 forced, the same values become 32500000 - 33000000 = -500000, with no
      // reprojection.
      Assert.Equal(bbox, args[6]);
    }
  }
}
