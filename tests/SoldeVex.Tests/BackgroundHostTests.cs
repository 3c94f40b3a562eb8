/*
 * Two tests work through the host's menus. The first checks that the sample background provider's
 * image has the canvas size and changes with each refresh. The second checks the database link's
 * submenu, collects the messages each item shows through Ui.Run, and checks that loading fills an
 * empty document and saving sends the host's GPX.
 */
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using CaltaZo;
using Xunit;

namespace SoldeVex.Tests
{
  public class BackgroundHostTests
  {
    [Fact]
    public void SampleProviderShowsItsImagesInTurnScaledToTheCanvas()
    {
      MainForm host = HostTests.Host();
      Assert.Contains("GpsBackgroundProvider", Ui.MenuItem(host.MainMenuStrip, "Hintergrund").DropDownItems.Cast<ToolStripItem>().Select(i => i.Name));
      Ui.MenuItem(host.MainMenuStrip, "Hintergrund", "GpsBackgroundProvider").PerformClick();
      Bitmap first = (Bitmap)host.BackgroundImage;
      // The provider's image is scaled to exactly the canvas client size.
      Assert.Equal(host.Canvas.ClientSize, first.Size);
      host.Editor.GpsRefreshBackground();
      Bitmap second = (Bitmap)host.BackgroundImage;
      // Consecutive refreshes give differently coloured images, so the same pixel differs.
      Assert.NotEqual(first.GetPixel(5, 5), second.GetPixel(5, 5));
      Assert.Equal("Keine Initialisierung erforderlich.", Ui.Run(() => Ui.MenuItem(host.MainMenuStrip, "Hintergrund", "Einstellungen").PerformClick()).Single());
    }

    [Fact]
    public void DatabaseLinkMenusLoadAndSave()
    {
      // The host starts with no document, so the 3 waypoints and 33 trackpoints come only from
      // loading.
      MainForm host = HostTests.Host(null);
      ToolStripMenuItem link = Ui.MenuItem(host.MainMenuStrip, "Datenbank", "GpsDatabaseAccess");
      Assert.Equal("Tigersoft Brüllengine", link.Text);
      Assert.StartsWith("Tigersoft Spezialdatenbank", link.ToolTipText);
      Assert.Equal(new[] { "&Initialisierung...", "&Verbinden", "&Trennen", "Daten aus der Datenbank &laden", "Daten zurück&schreiben" }, link.DropDownItems.Cast<ToolStripItem>().Select(i => i.Text));
      // Submenu items are reached by their Name, such as "Initialisieren", while their shown Text
      // is the "&Initialisierung..." form checked above.
      Assert.Equal("Hello from GpsInitialize", Ui.Run(() => link.DropDownItems["Initialisieren"].PerformClick()).Single());
      Assert.Empty(Ui.Run(() => link.DropDownItems["Verbinden"].PerformClick()));
      Assert.Equal("Hello from GpsDisconnect", Ui.Run(() => link.DropDownItems["Trennen"].PerformClick()).Single());

      Assert.Matches("returns a string of [0-9]+ bytes", Ui.Run(() => link.DropDownItems["Laden"].PerformClick()).Single());
      Assert.Equal(3, host.GpsWaypoints().Count);
      Assert.Equal(33, HostTests.Count(host.GpsTracks().Single()));
      // The expected length is taken from the host's GPX after loading, so the save message must
      // report exactly the GPX the host would write.
      string expected = "recieved a string of " + host.SaveGpx().Length + " bytes";
      Assert.Contains(expected, Ui.Run(() => link.DropDownItems["Speichern"].PerformClick()).Single());
    }
  }
}
