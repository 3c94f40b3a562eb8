/*
 * These tests drive the address-search dialog through the host's menu. They find its controls by
 * name, type a name, click a search button and read the result list as rows of sub-item texts
 * joined by "|", then check the host's status bar, map centre and scale. The dialog and the host
 * share state: a found town adds a tab, centring changes the host's scale, and the two scale boxes
 * are kept between openings. The last test calls GazetteerSearch directly against the same
 * database.
 */
using System.Linq;
using System.Windows.Forms;
using AddressSearchClient;
using CaltaZo;
using SoldeVex.Mathematics;
using Xunit;

namespace SoldeVex.Tests
{
  /// <summary>
  /// Needs the database of stubs/osmdb (setup.sh) and its DSN postgres_osm.
  /// </summary>
  public class AddressSearchTests
  {
    /// <summary>
    /// Last takes the newest dialog of that name, so one from an earlier opening still in OpenForms
    /// is not picked up.
    /// </summary>
    private static Form OpenGazetteer(MainForm host)
    {
      Ui.MenuItem(host.MainMenuStrip, "Plugins", "Adresssuche").PerformClick();
      return Application.OpenForms.Cast<Form>().Last(f => f.Name == "GpsDlgGazetteer");
    }

    /// <summary>
    /// The search descends into tab pages and other nested controls, and Single throws unless
    /// exactly one control has that name.
    /// </summary>
    private static T Find<T>(Form dialog, string name) where T : Control
    {
      return (T)dialog.Controls.Find(name, true).Single();
    }

    /// <summary>
    /// The list is chosen after the click from the tab then selected: the town tab gives
    /// listViewCity and any other tab gives listViewStreet. A town row reads like
    /// "Berlin|13.4|52.5".
    /// </summary>
    private static string[] Search(Form dialog, string name, string button = "buttonSearch")
    {
      Find<TextBox>(dialog, "textBoxName").Text = name;
      Find<Button>(dialog, button).PerformClick();
      TabControl tabs = Find<TabControl>(dialog, "tabControl");
      ListView list = Find<ListView>(dialog, tabs.SelectedTab.Name == "tabPageCity" ? "listViewCity" : "listViewStreet");
      return list.Items.Cast<ListViewItem>().Select(i => string.Join("|", i.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text))).ToArray();
    }

    /// <summary>
    /// The expected point is projected with the host's own projection and compared to three
    /// decimals, so the check holds in whatever coordinate system the host uses.
    /// </summary>
    private static void AssertCentredAt(MainForm host, double lon, double lat, int scale)
    {
      Coordinates expected = new Coordinates(host.Editor.Projection, lon, lat);
      Assert.Equal(expected.Y, host.Editor.GpsCenter.Y, 3);
      Assert.Equal(expected.X, host.Editor.GpsCenter.X, 3);
      Assert.Equal(scale, host.Editor.GpsScaleNumber);
    }

    [Fact]
    public void TownsByWildcardAndSoundAlike()
    {
      MainForm host = HostTests.Host();
      Form dialog = OpenGazetteer(host);
      // The wildcard search's order is not fixed, so its rows are sorted first; the sound-alike
      // rows are compared in the order returned.
      Assert.Equal(new[] { "Berlin|13.4|52.5", "Bernau bei Berlin|13.6|52.7" }, Search(dialog, "ber*").OrderBy(s => s));
      Assert.Equal("Results for search of 'ber*' - Number of places found: 2", host.StatusBarText);
      Assert.Equal(new[] { "Neustadt|12.5|52.9", "Neustedt|12.6|53.0" }, Search(dialog, "Neustat", "buttonFuzzySearch"));
      // An empty name finds nothing and still writes the status line with a count of 0.
      Assert.Empty(Search(dialog, ""));
      Assert.Equal("Results for search of '' - Number of places found: 0", host.StatusBarText);

      // On the options tab, with no town chosen, both searches look for towns; a single town is
      // centred at the town scale.
      TabControl tabs = Find<TabControl>(dialog, "tabControl");
      ListView towns = Find<ListView>(dialog, "listViewCity");
      tabs.SelectedIndex = 1;
      Find<TextBox>(dialog, "textBoxName").Text = "Neustat";
      Find<Button>(dialog, "buttonFuzzySearch").PerformClick();
      Assert.Equal(2, towns.Items.Count);
      // Clearing the selection and choosing the options tab again leaves no town chosen, so the
      // next search looks for towns once more.
      towns.SelectedItems.Clear();
      tabs.SelectedIndex = 1;
      Find<TextBox>(dialog, "textBoxName").Text = "Pots*";
      Find<Button>(dialog, "buttonSearch").PerformClick();
      Assert.Equal("Potsdam", towns.Items.Cast<ListViewItem>().Single().Text);
      // With exactly one town found, the host takes the scale typed into the town-scale box.
      Assert.Equal(int.Parse(Find<TextBox>(dialog, "textBoxScaleCity").Text), host.Editor.GpsScaleNumber);
      dialog.Close();
    }

    [Fact]
    public void SingleTownIsCentredAndStreetsAreFoundAroundIt()
    {
      MainForm host = HostTests.Host();
      Form dialog = OpenGazetteer(host);
      Find<TextBox>(dialog, "textBoxScaleCity").Text = "20000";
      Find<TextBox>(dialog, "textBoxScaleStreet").Text = "4000";
      TabControl tabs = Find<TabControl>(dialog, "tabControl");
      Assert.Equal(2, tabs.TabPages.Count);
      Assert.Single(Search(dialog, "Berlin"));
      AssertCentredAt(host, 13.405, 52.52, 20000);
      // Finding and centring a single town adds a third tab, going from 2 to 3.
      Assert.Equal(3, tabs.TabPages.Count);

      // The scale is set back to 25000 before each street search, so both searches start from the
      // same map scale.
      host.Editor.GpsScaleNumber = 25000;
      tabs.SelectedIndex = 1;
      // Three pieces of Friedrichstraße: the two whose centres round alike are one row.
      string[] streets = Search(dialog, "friedrich*");
      // Two rows share a name and centre rounded to 13.39/52.51 and are shown once, so three
      // pieces give two rows with four fields each.
      Assert.Equal(new[] { "Friedrichstraße|13.39|52.51|1.8", "Friedrichstraße|13.39|52.52|1.1" }, streets.OrderBy(s => s));
      host.Editor.GpsScaleNumber = 25000;
      Assert.Equal(2, Search(dialog, "Fridrichstrasse", "buttonFuzzySearch").Length);

      ListView list = Find<ListView>(dialog, "listViewStreet");
      list.Items.Cast<ListViewItem>().ToList().ForEach(i => i.Selected = false);
      // Only the second row is selected, so centring uses its Location, kept in the row's Tag, and
      // the street scale of 4000.
      list.Items[1].Selected = true;
      Find<Button>(dialog, "buttonCenterTo").PerformClick();
      var location = (Location)list.Items[1].Tag;
      AssertCentredAt(host, location.Longitude, location.Latitude, 4000);
      dialog.Close();

      // The scales are kept in the registry and read back at the next opening.
      Form again = OpenGazetteer(host);
      // The values typed at the first opening come back, which shows they were stored when that
      // dialog was used.
      Assert.Equal("20000", Find<TextBox>(again, "textBoxScaleCity").Text);
      Assert.Equal("4000", Find<TextBox>(again, "textBoxScaleStreet").Text);
      // Closing with these values stores 25000 and 5000 for the next opening, in this test or a
      // later one.
      Find<TextBox>(again, "textBoxScaleCity").Text = "25000";
      Find<TextBox>(again, "textBoxScaleStreet").Text = "5000";
      again.Close();
    }

    [Fact]
    public void GazetteerSearchRules()
    {
      using (var search = new GazetteerSearch())
      {
        Assert.True(search.searchCoordinateToCityName("Pots*"));
        Assert.Equal("Potsdam", search.LocationList.Single().Name);
        // A failing query keeps the earlier list.
        Assert.False(search.searchCoordinateToStreetName("x", "13.4", "52.5", "no number"));
        Assert.Equal("Potsdam", search.LocationList.Single().Name);
        Assert.False(search.searchCoordinateToCityName(null));
        // Streets inside a bounding box.
        Assert.True(search.searchCoordinateToStreetName("%", "13.41", "52.51", "13.46", "52.53"));
        Assert.Equal(new[] { "Alexanderstraße", "Karl-Marx-Allee" }, search.LocationList.Select(l => l.Name).OrderBy(n => n));
        // The sound-alike search in the same box matches "Karl Marks Alle" to the one street
        // Karl-Marx-Allee.
        Assert.True(search.searchCoordinateToStreetNameSoundex("Karl Marks Alle", "13.41", "52.51", "13.46", "52.53"));
        Assert.Equal("Karl-Marx-Allee", search.LocationList.Single().Name);
        search.Dispose();
      }
    }
  }
}
