/*
 * Unit tests for the host's helper code: string rules, an XML text writer, registry values under a
 * named entry, class lookup by ProgId or GUID, colour and font text conversions, list view column
 * sorting and radio buttons chosen by tag. Each test builds its own objects, so no test depends on
 * another having run first.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using SoldeVex.Utilities;
using SoldeVex.Windows.Utilities;
using Xunit;

namespace SoldeVex.Tests
{
  /// <summary>
  /// AppHelper is expected to create this class from either its ProgId text or its GUID written in
  /// braces.
  /// </summary>
  [ProgId("SoldeVex.Tests.Started"), Guid("0D7A4E1C-2B51-4F0F-9C1E-6A3B2E5D7F10")]
  public class StartedByAppHelper
  {
  }

  public class UtilitiesTests
  {
    /// <summary>
    /// As an owner window this makes a dialog unable to open, which sends GetFont down its failure
    /// path.
    /// </summary>
    private class NoWindow : IWin32Window
    {
      public IntPtr Handle { get { throw new InvalidOperationException(); } }
    }

    [Fact]
    public void StrRules()
    {
      Assert.True("x".IsValid());
      Assert.False(Str.IsValid((object)DBNull.Value));
      Assert.False(Str.IsValidEqual(null, null));
      Assert.True(Str.IsInt("42"));
      Assert.False(Str.IsInt("4.2"));
      // With a fallback, text that does not parse gives the fallback; without one, the
      // FormatException comes through.
      Assert.Equal(7, Str.ToInt32("x", 7));
      Assert.Throws<FormatException>(() => Str.ToInt32("x"));
      Assert.Null(Str.ToNull(""));
      Assert.Equal(0, Str.Length(null));
      // Counts separators, not pieces: three lines hold two newlines.
      Assert.Equal(2, Str.CountOf("a\nb\nc", "\n"));
      Assert.Equal("a;b", Str.FromArrayList(new[] { "a", "b" }, ";"));
      // The three numbers are expected joined by hyphens, with no trace of the -1 argument in the
      // name.
      Assert.Equal("11-1541-1022", Str.Tilename(11, 1541, 1022, -1));
      Assert.True("TEXT".IsOneOf("TEXT", "GRUNDRISS"));
    }

    [Fact]
    public void XmlStringWriterNestsAndEscapes()
    {
      var w = new XmlStringWriter("ISO-8859-1");
      // Each OpenTag is ended by a later CloseTag, innermost first, so the two CloseTag calls end
      // b and then a; Output writes a self-closing element with one attribute.
      string xml = w.InitialString + w.OpenTag("a", "n", "x\"<y") + w.OpenTag("b") + w.InlineTag("c", "1 & 2") + w.InlineTag("d", 2.5) +
                   w.Output("e", "k", "v") + w.CloseTag() + w.CloseTag();
      // The attribute's quote and less-than are escaped, as is the ampersand in the text; 2.5 is
      // written with a dot.
      Assert.Equal("<?xml version=\"1.0\" encoding=\"ISO-8859-1\"?><a n=\"x&quot;&lt;y\"><b><c>1 &amp; 2</c><d>2.5</d><e k=\"v\"/></b></a>", xml);
      Assert.Contains("<Result>0</Result>", XmlDocuments.MakeResponse());
    }

    [Fact]
    public void RegistryEntryRoundTripAndSubValues()
    {
      // A new GUID in the name means values left by earlier runs cannot answer these reads.
      var entry = new RegistryEntry("SoldeVexTests" + Guid.NewGuid().ToString("N"));
      entry.SetValue(@"Gazetteer\Scale\City", "25000");
      entry.SetValue(@"Gazetteer\Scale\Street", "5000");
      entry.SetValue("Show", true);
      Assert.Equal("25000", entry.GetValue(@"Gazetteer\Scale\City", "1"));
      Assert.True(entry.GetValue("Show", false));
      // Sub-values come back as bare names in no fixed order, hence the sort; for a missing key
      // the passed default, here null, is returned.
      Assert.Equal(new[] { "City", "Street" }, entry.GetSubValueList(@"Gazetteer\Scale", null).OrderBy(n => n));
      Assert.Null(entry.GetSubValueList("Missing", null));
      entry.DeleteValue(@"Gazetteer\Scale\City");
      // Once deleted, a value reads back as the default, as if it had never been set.
      Assert.Equal("1", entry.GetValue(@"Gazetteer\Scale\City", "1"));
    }

    [Fact]
    public void AppHelperFindsClassesByProgIdAndGuid()
    {
      var appHelper = new AppHelper();
      Assert.True(appHelper.IsValid);
      Assert.IsType<StartedByAppHelper>(appHelper.StartApplication("SoldeVex.Tests.Started"));
      Assert.IsType<StartedByAppHelper>(appHelper.StartApplication("{0D7A4E1C-2B51-4F0F-9C1E-6A3B2E5D7F10}"));
      Assert.Null(appHelper.StartApplication("NoSuchProgId"));
    }

    [Fact]
    public void ColourAndFontTextRoundTrips()
    {
      Assert.Equal("ff0000ff", Colors.ToString(Color.Red));
      // Comparing ARGB integers tests the round trip by value, whatever name the parsed colour
      // carries.
      Assert.Equal(Color.Orange.ToArgb(), Colors.ToColor(Colors.ToString(Color.Orange)).ToArgb());
      Assert.Equal(Color.Red, Colors.ToColor("Color [Red]"));
      Font font = FormUtilities.GetFont(FormUtilities.GetFont(new Font(FontFamily.GenericSansSerif, 9.75f, FontStyle.Bold | FontStyle.Italic)));
      Assert.Equal(9.75f, font.Size);
      Assert.True(font.Bold && font.Italic);
      // Text not in the form GetFont writes yields null.
      Assert.Null(FormUtilities.GetFont("Arial;9"));
      // A font dialog that cannot open is retried once with the rounded font, then given up.
      Assert.Null(FormUtilities.GetFont(new NoWindow(), new Font(FontFamily.GenericSansSerif, 9.75f)));
      // With no starting font the failing dialog also gives null.
      Assert.Null(FormUtilities.GetFont(new NoWindow(), null));
    }
  }

  public class ListViewSortTests
  {
    /// <summary>
    /// Each row gives the column Tag naming the compare type, then the values in the order middle,
    /// first, last. They are added as middle, last, first, so the sort has to move them. In the int
    /// row, numeric order gives 9, 10, 100, where text order would give 10, 100, 9.
    /// </summary>
    [Theory]
    [InlineData("string", "b", "a", "c")]
    [InlineData("int", "10", "9", "100")]
    [InlineData("double", "2.5", "-1", "10")]
    [InlineData("datetime", "2024-05-01 10:00", "2023-12-24 18:30", "2025-01-31 08:15")]
    [InlineData("datetime/string", "1/5/2024 10:00", "24/12/2023 18:30", "31/1/2025 8:15")]
    public void ColumnsSortByTheirTypeBothWays(string tag, string middle, string first, string last)
    {
      ListView listView = new ListView();
      listView.CreateControl();
      listView.Columns.Add(new ColumnHeader { Text = "Spalte", Name = "col", Tag = tag });
      foreach (string text in new[] { middle, last, first })
        listView.Items.Add(text);
      ListViewColumnSort columnSort = new ListViewColumnSort(listView);
      columnSort.OrderByColumn("col", 0);
      Assert.Equal(new[] { first, middle, last }, listView.Items.Cast<ListViewItem>().Select(i => i.Text));
      // A second call on the same column reverses the order.
      columnSort.OrderByColumn("col", 0);
      Assert.Equal(new[] { last, middle, first }, listView.Items.Cast<ListViewItem>().Select(i => i.Text));
      Assert.Equal("col", columnSort.OrderedByColumn());
    }

    [Fact]
    public void RadioButtonsByTag()
    {
      Panel panel = new Panel();
      panel.Controls.Add(new RadioButton { Tag = "a" });
      panel.Controls.Add(new RadioButton { Tag = "b" });
      // True when a button with that tag was found; the button is then checked, since reading the
      // panel back gives "b". An unknown tag gives false.
      Assert.True(FormUtilities.RadioButtonFromTag(panel, "b"));
      Assert.Equal("b", FormUtilities.RadioButtonToTag(panel));
      Assert.False(FormUtilities.RadioButtonFromTag(panel, "c"));
    }
  }
}
