/*
 * Host builds and shows a MainForm in a chosen coordinate system and, unless told otherwise, loads
 * the sample GPX; Count walks a track's linked trackpoints, and Opened unfolds a menu path. The
 * tests use the client plugins through their menus: waypoint date fix, enabling by document, track
 * length, an unimplemented item, the HOLUX speed profile with its registry switch, the GPX round
 * trip, the three coordinate systems and the address search. Each test builds its own host, but
 * the registry and open forms are shared between tests.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using CaltaZo;
using SoldeVex.CaltaZo;
using Xunit;

namespace SoldeVex.Tests
{
  public class HostTests
  {
    /// <summary>
    /// Of the three waypoints, the first two carry the same date text in cmt and desc and the third
    /// does not. Radtour has three points along one meridian, with speeds on the first two, and
    /// Spaziergang has no speeds.
    /// </summary>
    public const string Gpx =
      "<gpx version='1.1' xmlns='http://www.topografix.com/GPX/1/1'>" +
      "<wpt lat='52.5163' lon='13.3777'><name>Tor</name><cmt>2024-06-01 10:15:00</cmt><desc>2024-06-01 10:15:00</desc></wpt>" +
      "<wpt lat='52.5186' lon='13.4081'><name>117</name><cmt>2024-06-01 11:40:00</cmt><desc>2024-06-01 11:40:00</desc></wpt>" +
      "<wpt lat='52.5076' lon='13.3904'><name>Kaffee</name><cmt>Treffpunkt</cmt><desc>Kaffee</desc></wpt>" +
      "<trk><name>Radtour</name><trkseg><trkpt lat='52.5' lon='13.4'><extensions><speed>5</speed></extensions></trkpt>" +
      "<trkpt lat='52.501' lon='13.4'><extensions><speed>2.5</speed></extensions></trkpt><trkpt lat='52.502' lon='13.4'></trkpt></trkseg></trk>" +
      "<trk><name>Spaziergang</name><trkseg><trkpt lat='52.5' lon='13.41'/><trkpt lat='52.5' lon='13.42'/></trkseg></trk></gpx>";

    /// <summary>
    /// The form is shown before loading, and null for gpx leaves the document empty.
    /// </summary>
    public static MainForm Host(string gpx = Gpx, string crsName = "UTM")
    {
      MainForm host = new MainForm(crsName);
      host.Show();
      if (gpx != null)
        host.OpenGpx(gpx);
      return host;
    }

    /// <summary>
    /// The walk follows Next from FirstTrackpoint until null, so a track without points counts 0.
    /// </summary>
    public static int Count(GpsTrack track)
    {
      int count = 0;
      for (GpsPoint p = track.FirstTrackpoint; p != null; p = p.Next)
        count++;
      return count;
    }

    /// <summary>
    /// Each level's drop-down is opened in turn, for example "Plugins" then "Plugins/Client", so
    /// whatever runs on opening has run before Enabled is read. The top menu is then hidden and the
    /// deepest item returned, and at least one name is needed.
    /// </summary>
    public static ToolStripMenuItem Opened(MainForm host, params string[] names)
    {
      host.Show();
      ToolStripMenuItem item = null;
      for (int i = 1; i <= names.Length; i++)
        (item = Ui.MenuItem(host.MainMenuStrip, names.Take(i).ToArray())).ShowDropDown();
      Ui.MenuItem(host.MainMenuStrip, names[0]).HideDropDown();
      return item;
    }

    [Fact]
    public void WaypointDateFixReadsEqualDescAndCmt()
    {
      MainForm host = Host();
      var messages = Ui.Run(() => Ui.MenuItem(host.MainMenuStrip, "Plugins", "Client", "WDK").PerformClick());
      Assert.Contains("Anzahl der Wegpunkte:    3", messages.Single());
      // Two changes: Tor and 117, whose cmt and desc match. Tor takes its time from that text,
      // while 117 gets its name in Cmt and loses Desc. Kaffee keeps no time.
      Assert.Contains("Anzahl der Änderungen:   2", messages.Single());
      GpsWaypoint tor = host.GpsWaypoints()[0], number = host.GpsWaypoints()[1], other = host.GpsWaypoints()[2];
      Assert.Equal(new DateTime(2024, 6, 1, 10, 15, 0), tor.DateTimeUTC);
      Assert.Equal("2024-06-01 10:15:00", tor.Desc);
      Assert.Equal("117", number.Cmt);
      Assert.Null(number.Desc);
      Assert.Null(other.DateTimeUTC);
    }

    [Fact]
    public void ClientMenusAreEnabledByTheDocument()
    {
      MainForm host = Host(null);
      Assert.False(Opened(host, "Plugins", "Client").DropDownItems["WDK"].Enabled);
      Assert.False(Opened(host, "HOLUX GPSport 245").DropDownItems["GPA"].Enabled);
      host.OpenGpx(Gpx);
      Assert.True(Opened(host, "Plugins", "Client").DropDownItems["WDK"].Enabled);
      Assert.True(Opened(host, "HOLUX GPSport 245").DropDownItems["GPA"].Enabled);
    }

    [Fact]
    public void LengthOfSelectedTracks()
    {
      MainForm host = Host();
      // The dialog lists both tracks, and only the first, Radtour, is ticked before OK.
      var messages = Ui.Run(() => Ui.MenuItem(host.MainMenuStrip, "Plugins", "Client", "LAT").PerformClick(), dialog =>
      {
        CheckedListBox list = dialog.Controls.OfType<CheckedListBox>().Single();
        Assert.Equal(2, list.Items.Count);
        list.SetItemChecked(0, true);
        dialog.DialogResult = DialogResult.OK;
      });
      // Radtour spans 0.002° of latitude, and 0.002 × about 111 km per degree gives 222 m.
      Assert.Equal("Der Track 'Radtour' ist 222 m lang!", messages.Single());
      Assert.Equal("CaltaZo Client: Number of Tracks is 2", host.StatusBarText);
    }

    [Fact]
    public void MenuItemThreeIsNotImplemented()
    {
      MainForm host = Host();
      Assert.Equal("Dieser Menüpunkt ist noch nicht implementiert!", Ui.Run(() => Ui.MenuItem(host.MainMenuStrip, "Plugins", "Client", "MP3").PerformClick()).Single());
    }

    [Fact]
    public void HoluxSpeedProfileIsToggledKeptAndShownInKmh()
    {
      // The switch is set to false first, so the click below turns it to true.
      new SoldeVex.Windows.Utilities.RegistryEntry("CaltaZo").SetValue(@"CaltaZoHoluxClient\Show", false);
      MainForm host = Host();
      ToolStripMenuItem gpa = Opened(host, "HOLUX GPSport 245").DropDownItems["GPA"] as ToolStripMenuItem;
      gpa.PerformClick();
      Assert.True(host.GpsRegistryEntry.GetValue(@"CaltaZoHoluxClient\Show", false));
      var profile = host.Profiles.Single();
      Assert.Equal("HOLUX Geschwindigkeit", profile.Item1.Text);
      // The speeds 5 and 2.5 times 3.6 give 18 and 9 km/h, and the point without a speed gives 0.
      Assert.Equal(new[] { 18, 9, 0.0 }, profile.Item2);
      Assert.True(new MainForm("UTM").Clients.OfType<IGpsElementProfile>().Single().ProvidesProfileData);

      // A track without speeds gives no profile.
      ComboBox tracks = host.Controls.OfType<Panel>().SelectMany(p => p.Controls.OfType<ComboBox>()).Single();
      // Spaziergang has no speeds, so choosing it removes the profile and disables GPA.
      tracks.SelectedIndex = 1;
      Assert.Empty(host.Profiles);
      Assert.False(Opened(host, "HOLUX GPSport 245").DropDownItems["GPA"].Enabled);
      tracks.SelectedIndex = 0;
      // A second click turns the stored switch back to false.
      Opened(host, "HOLUX GPSport 245").DropDownItems["GPA"].PerformClick();
      Assert.False(host.GpsRegistryEntry.GetValue(@"CaltaZoHoluxClient\Show", true));
    }

    [Fact]
    public void GpxRoundTripKeepsPointsAndClientData()
    {
      MainForm host = Host();
      string saved = host.SaveGpx();
      Assert.Contains("<Testdaten>Testdaten</Testdaten>", saved);
      MainForm reopened = Host(null);
      // 002 and 004 take their data back; 005 writes its name only and takes nothing.
      Assert.Equal(2, reopened.OpenGpx(saved));
      Assert.Equal(host.GpsWaypoints().Select(w => w.Name + w.Cmt + w.Desc + w.Lat + w.Lon), reopened.GpsWaypoints().Select(w => w.Name + w.Cmt + w.Desc + w.Lat + w.Lon));
      Assert.Equal("2.5", ((GpsTrackpoint)reopened.GpsTracks()[0].FirstTrackpoint.Next).Velocity);
      Assert.Equal(3.6, reopened.GpsTracks()[0].VelocityFaktorKmh);
    }

    [Theory]
    [InlineData("UTM", 33)]
    [InlineData("EPSG:3857", 1)]
    [InlineData("LAEA-Europe", 4)]
    public void HostWorksInItsCoordinateSystems(string crsName, int millions)
    {
      MainForm host = Host(Gpx, crsName);
      // Y holds the east value here. In UTM, zone 33 stands in front of an easting of about 0.5
      // million, giving 33. EPSG:3857 gives about 1.49 million and LAEA-Europe about 4.5 million.
      Assert.Equal(millions, (int)(host.GpsWaypoints()[0].Y / 1000000));
      host.Editor.GpsCenterAt(13.3777, 52.5163);
      // Once the map is centred on the first waypoint's own longitude and latitude, that waypoint
      // is drawn at half the canvas width.
      Assert.Equal(host.Canvas.ClientSize.Width / 2.0, host.ToPixel(host.GpsWaypoints()[0]).X, 3);
    }

    [Fact]
    public void AddressSearchMenuOpensTheGazetteer()
    {
      MainForm host = Host();
      Ui.MenuItem(host.MainMenuStrip, "Plugins", "Adresssuche").PerformClick();
      // Single also fails if a gazetteer from elsewhere is still open, which is why it is closed
      // at the end.
      Form gazetteer = Application.OpenForms.Cast<Form>().Single(f => f.Name == "GpsDlgGazetteer");
      gazetteer.Close();
    }
  }
}
