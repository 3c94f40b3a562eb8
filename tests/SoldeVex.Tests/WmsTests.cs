/*
 * End-to-end tests of the WMS background provider inside the host, run against the local map
 * server on port 8480, whose last GetMap request is read back from MapServer.Wms.LastGetMap. The
 * constructor starts that server, unregisters every service and deletes the saved background data
 * of two providers, so each test begins with no service registered. Register goes through the add
 * dialog, and Choose and the edit tests drive the settings dialog, all through Ui.Run, whose
 * handler receives each modal window. Private members such as ImageClicked and AnalyseLayerTree,
 * and the internal registry class, are reached by reflection.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using CaltaZo;
using SoldeVex.CaltaZo.WmsBackgroundProvider;
using SoldeVex.Windows.Utilities;
using Xunit;

namespace SoldeVex.Tests
{
  /// <summary>
  /// The WMS provider (012) in the host, with the Web Map Service of stubs/MapServer.
  /// </summary>
  public class WmsTests
  {
    /// <summary>
    /// The address every registered service gets; the port matches the one Ui.MapServerRunning
    /// checks.
    /// </summary>
    public const string Url = "http://127.0.0.1:8480/wms?";
    /// <summary>
    /// Key of the NC provider's saved background data, removed here and read back after release in
    /// InitialDataRestoresServiceAndLayers.
    /// </summary>
    private const string NcGuid = "09E7FE1B-3D8A-40E3-B134-B15758660875";

    public WmsTests()
    {
      // The server has to answer before Register, since the saved capabilities hold the layers it
      // serves.
      Ui.MapServerRunning();
      // The empty array as default makes the loop run zero times when no service is registered.
      foreach (string name in new RegistryEntry("WmsBackgroundProvider").GetSubValueList("WebMapService", new string[0]))
        new WmsBackgroundProviderServices().WmsBackgroundProviderUnregisterWms(name);
      var registry = new RegistryEntry("CaltaZo");
      // Deleting the saved background data keeps a service chosen in one test from being restored
      // in the next.
      registry.DeleteValue(@"Background\" + NcGuid);
      registry.DeleteValue(@"Background\7A916064-2DE4-49c9-90FF-89F2E81A4356");
    }

    /// <summary>
    /// Clicks a button of a modal dialog once the dialog's loop runs.
    /// </summary>
    public static void Click(Form dialog, string button)
    {
      // BeginInvoke queues the click onto the dialog's own message loop, so it runs only once
      // ShowDialog is pumping. Find searches nested containers, and Single requires exactly one
      // control of that name.
      dialog.BeginInvoke(new Action(() => ((Button)dialog.Controls.Find(button, true).Single()).PerformClick()));
    }

    /// <summary>
    /// Adds a service in the dialog Neu shows; the licence is accepted or declined.
    /// </summary>
    public static void Register(string name, bool accept = true)
    {
      // The handler sees both the add dialog and the licence dialog it opens: the add dialog is
      // confirmed, and any other window is treated as the licence dialog.
      using (var dlg = new WmsBackgroundProviderDlgAddWms { ServiceName = name, ServiceUrl = Url })
        Ui.Run(() => dlg.ShowDialog(), form =>
        {
          if (form == dlg)
            Click(dlg, "buttonOk");
          else if (accept)
            Click(form, "buttonOk");
          else
          {
            Click(form, "buttonCancel");
            // Declining the licence does not by itself end the add dialog's ShowDialog, so it is
            // cancelled as well.
            dlg.BeginInvoke(new Action(() => dlg.DialogResult = DialogResult.Cancel));
          }
        });
    }

    private static MainForm HostWith(string providerName, string crsName = "UTM")
    {
      // A host with the shared GPX file in the given coordinate system at 1:25000, with the
      // provider then picked from the Hintergrund menu.
      MainForm host = HostTests.Host(HostTests.Gpx, crsName);
      host.Editor.GpsScaleNumber = 25000;
      Ui.MenuItem(host.MainMenuStrip, "Hintergrund", providerName).PerformClick();
      return host;
    }

    /// <summary>
    /// Einstellungen: the service dialog, where the service's image is clicked and the choice taken.
    /// </summary>
    private static void Choose(MainForm host, string name)
    {
      // The handler selects the service's node, clicks its image only when ImageIndex is 0, picks
      // PNG and confirms.
      var messages = Ui.Run(() => Ui.MenuItem(host.MainMenuStrip, "Hintergrund", "Einstellungen").PerformClick(), dialog =>
      {
        TreeView tree = (TreeView)dialog.Controls.Find("treeView", true).Single();
        TreeNode node = tree.Nodes.Cast<TreeNode>().Single(n => n.Text == name);
        tree.SelectedNode = node;
        if (node.ImageIndex == 0)
          dialog.GetType().GetMethod("ImageClicked", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(dialog, new object[] { node });
        ((ComboBox)dialog.Controls.Find("comboBoxImageFormat", true).Single()).SelectedItem = "image/png";
        Click(dialog, "buttonOk");
      });
      // Any message box here would mean the settings were refused.
      Assert.Empty(messages);
    }

    [Fact]
    public void NewServiceNeedsTheLicence()
    {
      // After a declined licence no service name is saved; the null-conditional covers the key
      // being absent, because the default passed is null.
      Register("Abgelehnt", false);
      Assert.Null(new RegistryEntry("WmsBackgroundProvider").GetSubValueList("WebMapService", null)?.FirstOrDefault());
      Register("Testdienst");
      // The saved capabilities are read back through the internal registry class's static
      // xmlDeserialize, using a file name built from the service name.
      WmsBackgroundProviderCapability caps = (WmsBackgroundProviderCapability)typeof(WmsBackgroundProviderDlgVerwaltung).Assembly
        .GetType("SoldeVex.CaltaZo.WmsBackgroundProvider.WmsBackgroundProviderRegistry").GetMethod("xmlDeserialize").Invoke(null, new object[] { "Testdienst.xml" });
      Assert.Equal("Testdienst", caps.registryName);
      Assert.Equal(new[] { "image/png", "image/jpeg", "image/gif" }, caps.imageMimeTypeArr);
      Assert.Equal(new[] { "strassen", "gewaesser", "orte" }, caps.GetWmsLayerArray().Select(l => l.name));
      // Children inherit the root's SRS and boxes; their own box and scale hint win.
      var gewaesser = caps.GetWmsLayerArray()[1];
      Assert.Contains("EPSG:25833", gewaesser.srsArray.Cast<string>());
      Assert.Equal("8.5", gewaesser.latLonBbox.minx);
      Assert.Equal("EPSG:25832", ((WmsBackgroundProviderCapabilityBBox)gewaesser.bboxArray[0]).epsg);
      // The first layer's own scale hint of 50 is the bound that
      // WithoutChoiceTheBestServiceIsFound compares with a pixel's diagonal.
      Assert.Equal("50", caps.GetWmsLayerArray()[0].scaleHint.maxScale);

      // Siblings keep their own SRS codes apart.
      var document = new System.Xml.XmlDocument();
      // The root carries EPSG:4326, child a EPSG:25832 and child b EPSG:25833; b must end up with
      // the root's code and its own, without a's.
      document.LoadXml("<WMT_MS_Capabilities><Capability><Layer><SRS>EPSG:4326</SRS><Layer><Name>a</Name><SRS>EPSG:25832</SRS></Layer>" +
        "<Layer><Name>b</Name><SRS>EPSG:25833</SRS></Layer></Layer></Capability></WMT_MS_Capabilities>");
      // AnalyseLayerTree is a private instance method, so a new services object is created just to
      // call it.
      var root = (WmsBackgroundProviderCapabilityLayer)typeof(WmsBackgroundProviderServices).GetMethod("AnalyseLayerTree", BindingFlags.Instance | BindingFlags.NonPublic)
        .Invoke(new WmsBackgroundProviderServices(), new object[] { document });
      Assert.Equal(new[] { "EPSG:4326", "EPSG:25833" }, ((WmsBackgroundProviderCapabilityLayer)root.childLayerList[1]).srsArray.Cast<string>());
      Assert.Equal(new[] { "EPSG:4326" }, root.srsArray.Cast<string>());
    }

    /// <summary>
    /// Each row gives the provider, the coordinate system, the scale, the expected SRS and the
    /// expected start of the bounding box.
    /// </summary>
    [Theory]
    [InlineData("WmsBackgroundProviderNC", "UTM", 25000, "SRS=epsg:25833", "BBOX=3")]
    [InlineData("WmsBackgroundProvider", "UTM", 250000, "SRS=epsg:25833", "BBOX=3")]
    [InlineData("WmsBackgroundProviderNC", "LAEA-Europe", 25000, "SRS=epsg:3035", "BBOX=4")]
    public void ChosenServiceGivesMapImages(string providerName, string crsName, int scale, string srs, string bbox)
    {
      // A chosen service shows all its shown layers, whatever the scale.
      Register("Testdienst");
      MainForm host = HostWith(providerName, crsName);
      host.Editor.GpsScaleNumber = scale;
      Choose(host, "Testdienst");
      // RequestBackground starts a fetch; WaitFor pumps messages until an image arrives and
      // reports the status text if it times out.
      host.RequestBackground();
      Assert.True(Ui.WaitFor(() => host.BackgroundImage != null), host.StatusBarText);
      // The image is sized to the canvas client area.
      Assert.Equal(host.Canvas.ClientSize, host.BackgroundImage.Size);
      Assert.Contains(srs, MapServer.Wms.LastGetMap);
      Assert.Contains(bbox, MapServer.Wms.LastGetMap);
      Assert.Contains("LAYERS=strassen,gewaesser,orte", MapServer.Wms.LastGetMap);
      host.ReleaseBackgroundProvider();
    }

    private static T Find<T>(Form dialog, string name) where T : Control
    {
      return (T)dialog.Controls.Find(name, true).Single();
    }

    /// <summary>
    /// Types into a control of the dialog as the user does: with the focus on it.
    /// </summary>
    private static void Type(Form dialog, string name, string text)
    {
      Control control = Find<Control>(dialog, name);
      control.Focus();
      control.Text = text;
    }

    private static WmsBackgroundProviderCapability Saved(string name)
    {
      // Gives null once the service is deleted, as the end of the edit test expects.
      object registry = Registry();
      return (WmsBackgroundProviderCapability)registry.GetType().GetMethod("GetWmsBackgroundProviderCapability").Invoke(registry, new object[] { name });
    }

    [Fact]
    public void ServiceDialogEditsAreKeptUpdatedAndDeleted()
    {
      Register("Testdienst");
      string failure = null;
      // All steps run inside BeginInvoke, so they happen in the dialog's loop. An exception is
      // stored and the dialog cancelled, so ShowDialog returns and the test reports the failure.
      var messages = Ui.Run(() => new WmsBackgroundProviderDlgVerwaltung().ShowDialog(), dialog => dialog.BeginInvoke(new Action(() =>
      {
        try {
        TreeView tree = Find<TreeView>(dialog, "treeView");
        TreeNode node = tree.Nodes[0];
        // Scale bounds of "orte", from 1:1000 up to 1:50000.
        tree.SelectedNode = node.Nodes[2];
        CheckBox bounds = Find<CheckBox>(dialog, "checkBoxScaleBounds");
        bounds.Focus();
        bounds.Checked = true;
        Type(dialog, "textBoxVon", "1000");
        Type(dialog, "textBoxBis", "50000");
        // buttonUpdateLayer stores the bounds on the selected layer.
        Find<Button>(dialog, "buttonUpdateLayer").PerformClick();
        // "strassen" hidden, the service chosen, its texts and image format changed.
        MethodInfo imageClicked = dialog.GetType().GetMethod("ImageClicked", BindingFlags.Instance | BindingFlags.NonPublic);
        // Clicking the first layer's image hides it, as the saved flags show later; the service
        // node is clicked only while its ImageIndex is still 0.
        imageClicked.Invoke(dialog, new object[] { node.Nodes[0] });
        if (node.ImageIndex == 0)
          imageClicked.Invoke(dialog, new object[] { node });
        tree.SelectedNode = node;
        Type(dialog, "textBoxCopyright", "(c) Testdienst $$YEAR$$");
        Type(dialog, "textBoxCopyrightDruck", "Testdienst, $$YEAR$$");
        ComboBox format = Find<ComboBox>(dialog, "comboBoxImageFormat");
        format.Focus();
        format.SelectedItem = "image/jpeg";
        // buttonUpdate stores the service texts and format before OK closes the dialog.
        Find<Button>(dialog, "buttonUpdate").PerformClick();
        Find<Button>(dialog, "buttonOk").PerformClick();
        } catch (Exception ex) { failure = ex.ToString(); dialog.DialogResult = DialogResult.Cancel; }
      })));
      Assert.Null(failure);
      Assert.Empty(messages);
      WmsBackgroundProviderCapability caps = Saved("Testdienst");
      Assert.Equal("(c) Testdienst $$YEAR$$", caps.Copyrighttext);
      Assert.Equal("Testdienst, $$YEAR$$", caps.CopyrightDruck);
      Assert.All(caps.GetWmsLayerArray(), l => Assert.Equal("image/jpeg", l.ImageType));
      // The typed 1000 and 50000 are saved as numbers on the third layer.
      Assert.Equal(new[] { 1000, 50000 }, new[] { caps.GetWmsLayerArray()[2].ScaleFrom, caps.GetWmsLayerArray()[2].ScaleUpto });
      Assert.Equal(new[] { false, true, true }, caps.GetWmsLayerArray().Select(l => l.showLayer));

      // Aktualisieren with a new address asks for the licence again; Löschen asks first.
      Ui.Run(() => new WmsBackgroundProviderDlgVerwaltung().ShowDialog(), dialog =>
      {
        // The new address brings up the licence dialog again, which is accepted. The main dialog
        // is cancelled after Aktualisieren, and the saved URL shows the change was kept anyway.
        if (dialog is WmsBackgroundProviderDlgAccept)
          Click(dialog, "buttonOk");
        else
          dialog.BeginInvoke(new Action(() =>
          {
            Find<TreeView>(dialog, "treeView").SelectedNode = Find<TreeView>(dialog, "treeView").Nodes[0];
            Type(dialog, "textBoxUrl", "http://127.0.0.1:8480/karten/wms?");
            Find<Button>(dialog, "buttonUpdate").PerformClick();
            dialog.DialogResult = DialogResult.Cancel;
          }));
      });
      Assert.Equal("http://127.0.0.1:8480/karten/wms?", Saved("Testdienst").url);
      // Deleting asks in a message box; Ui.Run presses the button whose text is Yes, and the one
      // collected text is the question.
      Assert.Equal("Soll der Kartendienst \"Testdienst\" wirklich gelöscht werden?", Ui.Run(() => new WmsBackgroundProviderDlgVerwaltung().ShowDialog(), dialog => dialog.BeginInvoke(new Action(() =>
      {
        Find<TreeView>(dialog, "treeView").SelectedNode = Find<TreeView>(dialog, "treeView").Nodes[0];
        Find<Button>(dialog, "buttonDelete").PerformClick();
        dialog.DialogResult = DialogResult.Cancel;
      })), "Yes").Single());
      Assert.Null(Saved("Testdienst"));
    }

    [Fact]
    public void ServiceDialogWithoutSelectionOrImageFormat()
    {
      Register("Testdienst");
      string format = Saved("Testdienst").rootLayer.ImageType;
      string failure = null;
      var messages = Ui.Run(() => new WmsBackgroundProviderDlgVerwaltung().ShowDialog(), dialog => dialog.BeginInvoke(new Action(() =>
      {
        try {
        // With no node selected the scale controls change nothing.
        TreeView tree = Find<TreeView>(dialog, "treeView");
        // With no node selected, checking the box and typing bounds must not write to any layer.
        tree.SelectedNode = null;
        CheckBox bounds = Find<CheckBox>(dialog, "checkBoxScaleBounds");
        bounds.Focus();
        bounds.Checked = true;
        Type(dialog, "textBoxVon", "1000");
        Type(dialog, "textBoxBis", "50000");
        // The service chosen without an image format: OK is refused, then the dialog cancelled.
        tree.SelectedNode = tree.Nodes[0];
        dialog.GetType().GetMethod("ImageClicked", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(dialog, new object[] { tree.Nodes[0] });
        // SelectedIndex 0 is the choice the expected refusal message rejects as no image format.
        Find<ComboBox>(dialog, "comboBoxImageFormat").SelectedIndex = 0;
        Find<Button>(dialog, "buttonOk").PerformClick();
        // The refusal box sits modal above the dialog. This timer waits until no other modal form
        // is open, so Ui.Run can close the box and collect its text, and only then cancels the
        // dialog.
        var closer = new Timer { Interval = 200 };
        closer.Tick += (s, e) =>
        {
          if (Application.OpenForms.Cast<Form>().Any(f => f.Modal && f != dialog))
            return;
          closer.Stop();
          dialog.DialogResult = DialogResult.Cancel;
        };
        closer.Start();
        } catch (Exception ex) { failure = ex.ToString(); dialog.DialogResult = DialogResult.Cancel; }
      })));
      Assert.Null(failure);
      Assert.Equal("Es ist kein Bildformat ausgewählt. Die Änderungen können nicht übernommen werden.", messages.Single());
      // The refused change leaves the saved format untouched.
      Assert.Equal(format, Saved("Testdienst").rootLayer.ImageType);
    }

    [Fact]
    public void FailingRequestReachesTheErrorCallbackAndTheErrorImage()
    {
      Register("Testdienst");
      WmsBackgroundProviderCapability caps = Saved("Testdienst");
      // A layer name the server does not serve, so the GetMap request fails.
      caps.GetWmsLayerArray()[0].name = "unbekannt";
      object registry = Registry();
      // RefreshRegisteredWms saves the altered copy over the registered service.
      registry.GetType().GetMethod("RefreshRegisteredWms").Invoke(registry, new object[] { caps });
      MainForm host = HostWith("WmsBackgroundProviderNC");
      Assert.True(Ui.WaitFor(() => host.BackgroundImage != null), host.StatusBarText);
      // The error replaces the usual status text of three waypoints and two tracks.
      Assert.NotEqual("3 Wegpunkte, 2 Tracks", host.StatusBarText);
      // The error image is expected to be white at pixel (1, 1).
      Assert.Equal(Color.White.ToArgb(), ((Bitmap)host.BackgroundImage).GetPixel(1, 1).ToArgb());
      host.ReleaseBackgroundProvider();
    }

    private static object Registry()
    {
      // A new instance of the internal registry class, created by type name on each call.
      return Activator.CreateInstance(typeof(WmsBackgroundProviderDlgVerwaltung).Assembly.GetType("SoldeVex.CaltaZo.WmsBackgroundProvider.WmsBackgroundProviderRegistry"));
    }

    [Fact]
    public void WithoutChoiceTheBestServiceIsFound()
    {
      Register("Testdienst");
      MainForm host = HostWith("WmsBackgroundProviderNC");
      Assert.True(Ui.WaitFor(() => host.BackgroundImage != null), host.StatusBarText);
      Assert.Contains("LAYERS=strassen,gewaesser,orte", MapServer.Wms.LastGetMap);
      Assert.Contains("SRS=epsg:25833", MapServer.Wms.LastGetMap);
      host.ReleaseBackgroundProvider();

      // At 1:250000 a pixel's diagonal is about 93 m, beyond "strassen" (up to 50); a layer whose
      // box lies beside the extent, reaching past it north and south, is left out too. Without
      // EPSG:25833 the layers get EPSG:32633.
      object registry = Registry();
      var caps = (WmsBackgroundProviderCapability)registry.GetType().GetMethod("GetWmsBackgroundProviderCapability").Invoke(registry, new object[] { "Testdienst" });
      // The box runs 12.8 to 13.2 east and 50.0 to 52.0 north; with the centre at 11.0, 51.0 it
      // lies east of the extent and reaches past it to the north and south.
      caps.GetWmsLayerArray()[2].latLonBbox = new WmsBackgroundProviderCapabilityBBox { minx = "12.8", miny = "50.0", maxx = "13.2", maxy = "52.0" };
      foreach (var layer in caps.GetWmsLayerArray())
      {
        layer.srsArray.Remove("EPSG:25833");
        layer.srsArray.Add("EPSG:32633");
      }
      registry.GetType().GetMethod("RefreshRegisteredWms").Invoke(registry, new object[] { caps });
      // A new host without the GPX file, centred and scaled by hand.
      host = HostTests.Host();
      host.Editor.GpsScaleNumber = 250000;
      host.Editor.GpsCenterAt(11.0, 51.0);
      Ui.MenuItem(host.MainMenuStrip, "Hintergrund", "WmsBackgroundProviderNC").PerformClick();
      Assert.True(Ui.WaitFor(() => host.BackgroundImage != null), host.StatusBarText);
      // The trailing ampersand shows that gewaesser is the only layer requested.
      Assert.True(MapServer.Wms.LastGetMap.Contains("LAYERS=gewaesser&"), MapServer.Wms.LastGetMap);
      Assert.Contains("SRS=epsg:32633", MapServer.Wms.LastGetMap);
      host.ReleaseBackgroundProvider();
    }

    [Fact]
    public void InitialDataRestoresServiceAndLayers()
    {
      Register("Testdienst");
      MainForm host = HostWith("WmsBackgroundProviderNC");
      Choose(host, "Testdienst");
      // CallLate calls GpsInitialXmlData through the named interface and returns the XML that
      // describes the chosen service.
      string initial = (string)MainForm.CallLate(host.BackgroundProvider, "IGpsBackgroundProviderAdditionalData", "GpsInitialXmlData");
      Assert.Contains("<WMS name=\"Testdienst\"", initial);
      Assert.Contains("Typ: WMS", host.ToolTipText);
      host.ReleaseBackgroundProvider();
      // Releasing the provider stores that XML under the provider's key in the host's registry
      // entry.
      Assert.Equal(initial, host.GpsRegistryEntry.GetValue(@"Background\" + NcGuid, null));

      MainForm again = HostWith("WmsBackgroundProviderNC");
      // A new host reports the same XML without Choose, so the service and its layers were
      // restored from the registry.
      Assert.Equal(initial, MainForm.CallLate(again.BackgroundProvider, "IGpsBackgroundProviderAdditionalData", "GpsInitialXmlData"));
      Assert.True(Ui.WaitFor(() => again.BackgroundImage != null), again.StatusBarText);
      Assert.Contains("LAYERS=strassen,gewaesser,orte", MapServer.Wms.LastGetMap);
      again.ReleaseBackgroundProvider();
    }
  }
}
