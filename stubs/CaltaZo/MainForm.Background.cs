// Stand-in for the CaltaZo host program (not part of this project): the background providers and
// database links, found by the COM categories they name and called late-bound through their
// interfaces found by name (each provider part carries its own copy of the interfaces).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Xml;
using SoldeVex.Utilities;

namespace CaltaZo
{
  public partial class MainForm
  {
    private static readonly string[] s_backgroundCategories = { "{353899B1-448D-4d3b-876D-5F6BBF59BBB6}", "{8422AF4F-C66A-43e0-A7E1-1D50F631661A}" };
    private const string cs_databaseCategory = "{8BE02F24-766C-4ba3-A744-42FF0E3F8564}";

    private readonly List<Type> m_backgroundTypes = new List<Type>();
    private readonly ToolTip m_toolTip = new ToolTip();
    private object m_provider;
    private int m_requestNumber;
    private object[] m_printRequest;

    /// <summary>
    /// The image and copyright lines of the last answered request.
    /// </summary>
    public Image BackgroundImage { get; private set; }
    public string[] CopyrightLines { get; private set; } = new string[0];
    public string BackgroundResponse { get; private set; }
    public string ToolTipText { get { return m_toolTip.GetToolTip(Canvas); } }
    public string PrintFile { get { return Path.Combine(Path.GetTempPath(), "CaltaZo-Druck.png"); } }
    public event EventHandler BackgroundImageArrived;

    /// <summary>
    /// Calls a member of the interface named interfaceName on obj, if it has that interface; a
    /// property is read with no argument and set with one. The call goes to the class's method
    /// that implements the interface's (Mono cannot invoke an interface method on a serviced
    /// component's proxy).
    /// </summary>
    public static object CallLate(object obj, string interfaceName, string member, params object[] args)
    {
      Type type = obj == null ? null : obj.GetType().GetInterface(interfaceName);
      if (type == null)
        return null;
      MethodInfo method = type.GetMethod(member);
      if (method == null)
        method = args.Length == 0 ? type.GetProperty(member).GetGetMethod() : type.GetProperty(member).GetSetMethod();
      InterfaceMapping map = obj.GetType().GetInterfaceMap(type);
      return map.TargetMethods[Array.IndexOf(map.InterfaceMethods, method)].Invoke(obj, args);
    }

    private static bool HasCategory(Type type, string category)
    {
      FieldInfo field = type.GetField("ImplementedCategoriesGuid", BindingFlags.Public | BindingFlags.Static);
      return field != null && new Guid((string)field.GetValue(null)) == new Guid(category);
    }

    private static string GuidOf(Type type)
    {
      GuidAttribute guid = (GuidAttribute)Attribute.GetCustomAttribute(type, typeof(GuidAttribute));
      return guid == null ? type.GUID.ToString().ToUpperInvariant() : guid.Value;
    }

    private int Hwnd { get { return unchecked((int)Handle.ToInt64()); } }

    #region Background providers

    private void LoadBackgroundProviders(List<Type> pluginTypes)
    {
      m_backgroundTypes.AddRange(pluginTypes.Where(t => s_backgroundCategories.Any(c => HasCategory(t, c))));
      ToolStripMenuItem menu = new ToolStripMenuItem("&Hintergrund") { Name = "Hintergrund" };
      foreach (Type type in m_backgroundTypes)
        menu.DropDownItems.Add(new ToolStripMenuItem(type.Name, null, (s, e) => SelectBackgroundProvider(type)) { Name = type.Name });
      menu.DropDownItems.Add(new ToolStripSeparator());
      menu.DropDownItems.Add(new ToolStripMenuItem("&Einstellungen...", null, (s, e) => InitializeBackgroundProvider()) { Name = "Einstellungen" });
      menu.DropDownItems.Add(new ToolStripMenuItem("&Drucken", null, (s, e) => PrintBackground()) { Name = "Drucken" });
      m_menuStrip.Items.Add(menu);
      FormClosing += (s, e) => ReleaseBackgroundProvider();
    }

    public object BackgroundProvider { get { return m_provider; } }

    public void SelectBackgroundProvider(Type type)
    {
      ReleaseBackgroundProvider();
      object provider = Activator.CreateInstance(type);
      CallLate(provider, "IGpsBackgroundProviderAdditionalData", "GpsSetRegistryName", "CaltaZo");
      CallLate(provider, "IGpsBackgroundProviderAdditionalData", "GpsSetCoordinateSystemName", m_crsName);
      XmlDocument background = new XmlDocument();
      XmlElement root = background.CreateElement("Background");
      foreach (Type t in m_backgroundTypes)
      {
        XmlElement entry = background.CreateElement("Provider");
        foreach (string part in new[] { t.Name, GuidOf(t), m_registryEntry.GetValue(@"Background\" + GuidOf(t), "") })
          entry.AppendChild(background.CreateElement("part")).InnerText = part;
        root.AppendChild(entry);
      }
      CallLate(provider, "IGpsBackgroundProviderAdditionalData", "GpsSetAdditionalData", root.OuterXml);
      string initialXmlData = m_registryEntry.GetValue(@"Background\" + GuidOf(type), null);
      if (initialXmlData != null)
        CallLate(provider, "IGpsBackgroundProviderAdditionalData", "GpsInitialXmlData", initialXmlData);
      CallLate(provider, "IGpsBackgroundProviderAsync", "GpsSetImageCallback", this, "GpsImageCallback");
      CallLate(provider, "IGpsBackgroundProviderPrintAware", "GpsSetErrorCallback", this, "GpsErrorCallback");
      CallLate(provider, "IGpsBackgroundProviderAdditionalData", "GpsSetNotificationCallback", this, "GpsNotificationCallback");
      m_provider = provider;
      UpdateToolTip();
      RequestBackground();
    }

    /// <summary>
    /// Keeps the provider's initial data where it says it changed, and stops it.
    /// </summary>
    public void ReleaseBackgroundProvider()
    {
      object provider = m_provider;
      if (provider == null)
        return;
      m_provider = null;
      BackgroundImage = null;
      CopyrightLines = new string[0];
      bool fChanges = true.Equals(CallLate(provider, "IGpsBackgroundProviderAdditionalData", "GpsPendingChanges"));
      bool fAutoSave = true.Equals(CallLate(provider, "IGpsBackgroundProviderAutoSave", "GpsPendingAutoSave"));
      if (fChanges || fAutoSave)
        m_registryEntry.SetValue(@"Background\" + GuidOf(provider.GetType()), (string)CallLate(provider, "IGpsBackgroundProviderAdditionalData", "GpsInitialXmlData"));
      else
      {
        CallLate(provider, "IGpsBackgroundProviderAdditionalData", "GpsIgnoreChanges");
        CallLate(provider, "IGpsBackgroundProviderAutoSave", "GpsIgnoreAutoSave");
      }
      CallLate(provider, "IGpsBackgroundProvider", "GpsStopServer");
    }

    private void InitializeBackgroundProvider()
    {
      if (m_provider == null)
        return;
      CallLate(m_provider, "IGpsBackgroundProvider", "GpsInitialize", Hwnd);
      UpdateToolTip();
      RequestBackground();
    }

    private void UpdateToolTip()
    {
      string xml = CallLate(m_provider, "IGpsProgramInformation", "GpsXmlData") as string;
      string[] lines = new string[0];
      if (xml != null)
      {
        XmlDocument doc = new XmlDocument();
        doc.LoadXml(xml);
        lines = doc.SelectNodes("//ToolTipText/line").Cast<XmlNode>().Select(n => n.InnerText).ToArray();
      }
      m_toolTip.SetToolTip(Canvas, String.Join(Environment.NewLine, lines));
    }

    /// <summary>
    /// The canvas's extent: north, west, south, east, and the UTM zone (null outside UTM).
    /// </summary>
    private double[] Extent(out object zone)
    {
      var extent = m_editor.GpsCurrentExtent;
      var c = m_editor.GpsCenter;
      zone = m_crsName == "UTM" ? (object)(int)Math.Floor(c.Y / 1000000) : null;
      return new[] { c.X + extent.Height / 2, c.Y - extent.Width / 2, c.X - extent.Height / 2, c.Y + extent.Width / 2 };
    }

    /// <summary>
    /// Asks the provider for the image of the canvas's extent.
    /// </summary>
    public void RequestBackground()
    {
      if (m_provider == null || m_editor == null || Canvas.ClientSize.Width == 0 || Canvas.ClientSize.Height == 0)
        return;
      object zone;
      double[] e = Extent(out zone);
      int request = ++m_requestNumber;
      try
      {
        if (m_provider.GetType().GetInterface("IGpsBackgroundProviderAsync") != null)
          CallLate(m_provider, "IGpsBackgroundProviderAsync", "GpsGetBitmapExactAsyncZ", "", request, Hwnd, Canvas.ClientSize.Width, Canvas.ClientSize.Height, zone, e[0], e[1], e[2], e[3]);
        else
          GpsImageCallback((Image)CallLate(m_provider, "IGpsBackgroundProvider", "GpsGetBitmapExact", "", Hwnd, Canvas.ClientSize.Width, Canvas.ClientSize.Height, e[0], e[1], e[2], e[3]), request, null);
      }
      catch (TargetInvocationException ex)
      {
        GpsErrorCallback(request, null, new[] { ex.InnerException.Message });
      }
    }

    /// <summary>
    /// Saves the provider's printer image of the canvas's extent as a PNG in PrintFile.
    /// </summary>
    public void PrintBackground()
    {
      if (m_provider == null || m_editor == null || m_provider.GetType().GetInterface("IGpsBackgroundProviderPrintAware") == null)
        return;
      object zone;
      double[] e = Extent(out zone);
      object[] userdata = m_printRequest = new object[2];
      ReturnCode rc = (ReturnCode)CallLate(m_provider, "IGpsBackgroundProviderPrintAware", "GpsGetPrinterBitmap", "", userdata, Hwnd, Canvas.ClientSize.Width, Canvas.ClientSize.Height, zone ?? 0, e[0], e[1], e[2], e[3]);
      if (rc.Code != ReturnCode.retCodes.OK)
        SetStatusBarText("Drucken: " + String.Join(" ", rc.Messages));
      else if (userdata[1] is Image)
        SavePrint((Image)userdata[1]);
    }

    private void SavePrint(Image image)
    {
      image.Save(PrintFile, ImageFormat.Png);
      SetStatusBarText("Druckbild gespeichert: " + PrintFile);
    }

    /// <summary>
    /// Image callback of the providers; arrives on worker threads.
    /// </summary>
    public void GpsImageCallback(Image image, object userdata, string xmlDocument)
    {
      if (InvokeRequired)
      {
        BeginInvoke(new Action<Image, object, string>(GpsImageCallback), image, userdata, xmlDocument);
        return;
      }
      if (userdata != null && userdata == m_printRequest)
      {
        SavePrint(image);
        return;
      }
      if (!(userdata is int) || (int)userdata != m_requestNumber)
        return;
      BackgroundImage = image;
      BackgroundResponse = xmlDocument;
      CopyrightLines = new string[0];
      if (!String.IsNullOrEmpty(xmlDocument))
      {
        XmlDocument doc = new XmlDocument();
        doc.LoadXml(xmlDocument);
        CopyrightLines = doc.SelectNodes("//Copyright/Screen/line").Cast<XmlNode>().Select(n => n.InnerText).ToArray();
      }
      Canvas.Invalidate();
      BackgroundImageArrived?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Error callback of the providers: the messages go to the status strip.
    /// </summary>
    public void GpsErrorCallback(object userdata, string xmlDocument, string[] messages)
    {
      SetStatusBarText(String.Join(" ", messages ?? new string[0]));
    }

    /// <summary>
    /// A provider's settings changed: the background is requested again.
    /// </summary>
    public void GpsNotificationCallback(string xmlDocument)
    {
      BeginInvoke(new Action(RequestBackground));
    }

    private void PaintBackground(Graphics graphics)
    {
      if (BackgroundImage != null)
        graphics.DrawImage(BackgroundImage, new Rectangle(Point.Empty, Canvas.ClientSize));
      for (int i = 0; i < CopyrightLines.Length; i++)
        graphics.DrawString(CopyrightLines[i], Font, Brushes.DimGray, 4, Canvas.ClientSize.Height - 14 * (CopyrightLines.Length - i) - 4);
    }

    #endregion

    #region Database links

    private void LoadDatabaseLinks(List<Type> pluginTypes)
    {
      ToolStripMenuItem menu = new ToolStripMenuItem("Daten&bank") { Name = "Datenbank" };
      foreach (Type type in pluginTypes.Where(t => HasCategory(t, cs_databaseCategory)))
      {
        object link = Activator.CreateInstance(type);
        Func<string, object> text = name => CallLate(link, "IGpsDatabaseAccess", name);
        ToolStripMenuItem item = new ToolStripMenuItem((string)text("GpsDatabaseName")) { Name = type.Name, ToolTipText = text("GpsDatabaseTitle") + Environment.NewLine + text("GpsDatabaseHint") };
        item.DropDownItems.Add(new ToolStripMenuItem((string)text("GpsInitializeMenuText"), null, (s, e) => CallLate(link, "IGpsDatabaseAccess", "GpsInitialize", Hwnd)) { Name = "Initialisieren" });
        item.DropDownItems.Add(new ToolStripMenuItem("&Verbinden", null, (s, e) => CallLate(link, "IGpsDatabaseAccess", "GpsConnect", Hwnd)) { Name = "Verbinden" });
        item.DropDownItems.Add(new ToolStripMenuItem("&Trennen", null, (s, e) => CallLate(link, "IGpsDatabaseAccess", "GpsDisconnect", Hwnd)) { Name = "Trennen" });
        item.DropDownItems.Add(new ToolStripMenuItem((string)text("GpsLoadDataMenuText"), null, (s, e) => OpenGpx((string)CallLate(link, "IGpsDatabaseAccess", "GpsLoadData", Hwnd))) { Name = "Laden" });
        item.DropDownItems.Add(new ToolStripMenuItem((string)text("GpsSaveDataMenuText"), null, (s, e) => { if (m_editor != null) CallLate(link, "IGpsDatabaseAccess", "GpsSaveData", Hwnd, SaveGpx()); }) { Name = "Speichern" });
        menu.DropDownItems.Add(item);
      }
      m_menuStrip.Items.Add(menu);
    }

    #endregion
  }
}
