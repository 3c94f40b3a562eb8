using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;
using SoldeVex.Utilities;
using System.Drawing;
using System.Drawing.Imaging;
using System.Collections;
using SoldeVex.CaltaZo.GpsBackground;
using System.Xml;
using SoldeVex.Windows.Utilities;
using System.Windows.Forms;

namespace SoldeVex.OsmBackgroundPlus
{
	/// <summary>
	/// Grundriss aus einer lokalen Datenbank, mit Schummerung aus den OpenStreetMap-Kacheln.
	/// </summary>
	[ComVisible(false), Guid("210D12E1-67D2-4CC4-9D18-1246476DA07F")]
	public class OsmDatabasePlusHillshadingTiles : IGpsBackgroundProvider, IGpsBackgroundProviderAsync, IGpsBackgroundProviderPrintAware, IGpsProgramInformation, IGpsBackgroundProviderAdditionalData
  {
    private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

		public const string ImplementedCategoriesGuid = "{8422AF4F-C66A-43e0-A7E1-1D50F631661A}";

		#region iGpsBackgroundProviderAdditionalData Members

		/// <summary>
		/// Single caller object shared by the image, error and notification callbacks; whichever of
		/// the three setters ran last decides which object the image callback is invoked on.
		/// </summary>
		private object m_theCaller = null;
		private string m_notificationCallbackName = null;
		private string m_imageCallbackName = null;
		private string m_errorCallbackName = null;

		private string m_crsName = null;
		private string m_regApplicationName = null;

		RegistryEntry m_regApplEntry = null;

		/// <summary>
		/// The three times are initialized in field order, so the saved and autosaved times are
		/// never earlier than m_dtmLastChanges and no change counts as pending until GpsInitialize
		/// moves m_dtmLastChanges forward.
		/// </summary>
		DateTime m_dtmLastChanges = DateTime.Now;
		DateTime m_dtmFileSaved = DateTime.Now;
		DateTime m_dtmAutoSaved = DateTime.Now;

		public void GpsInternalImageCallback(Image image,object userdata,string xmlDocument)
		{
		}
		#endregion

		// die drei Provider
		private OsmBackgroundProviderManager m_obpmOSMLocal = null;
		private OsmBackgroundProviderManager m_obpmOSMTiles = null;
		private OsmBackgroundProviderManager m_obpmOSMLocalText = null;
		/// <summary>
		/// The order is base map, tiles, text, and the text-skipping loops in the request methods
		/// rely on the text manager coming after the base-map manager.
		/// </summary>
		private List<OsmBackgroundProviderManager> m_obpmList = new List<OsmBackgroundProviderManager>();

		/// <summary>
		/// Maps a request key (tick count as a string) to a Pair&lt;Image, string&gt;[3] whose slot
		/// 0 holds the base map, slot 1 the tiles and slot 2 the text, each as image plus provider
		/// XML.
		/// </summary>
		private Hashtable m_requestImages = new Hashtable();

		/// <summary>
		/// All three managers report to the same InternalImageCallback, which tells them apart by
		/// comparing the sender with each field.
		/// </summary>
		public OsmDatabasePlusHillshadingTiles()
		{
			m_obpmOSMLocal = new OsmBackgroundProviderManager();
			m_obpmOSMLocal.OnInternalImageCallback += new ObpmImageCallbackHandler(InternalImageCallback);
			m_obpmList.Add(m_obpmOSMLocal);

			m_obpmOSMTiles = new OsmBackgroundProviderManager();
			m_obpmOSMTiles.OnInternalImageCallback += new ObpmImageCallbackHandler(InternalImageCallback);
			m_obpmList.Add(m_obpmOSMTiles);

			m_obpmOSMLocalText = new OsmBackgroundProviderManager();
			m_obpmOSMLocalText.OnInternalImageCallback += new ObpmImageCallbackHandler(InternalImageCallback);
			m_obpmList.Add(m_obpmOSMLocalText);
		}

		/// <summary>
		/// Userdata must be the object[] built by the request methods: element 0 is the request key
		/// and element 1 is the caller's own userdata, which is passed back unchanged.
		/// </summary>
		private void InternalImageCallback(OsmBackgroundProviderManager obpm, Image image, object userdata, string xmlDocument)
		{
			object[] userdataArr = userdata as object[];
			string imageKey = userdataArr[0] as string;
			Pair<Image, string>[] images = m_requestImages[imageKey] as Pair<Image, string>[];
			// A key that is no longer in m_requestImages has already been cleaned up by a newer request,
			// so a late image for it is only disposed (final else branch).
			if (images != null)
			{
				// The list always holds the three managers added by the constructor, so showText
				// follows m_fTexteAnzeigen.
				bool showText=m_fTexteAnzeigen && m_obpmList.Count>2;

				if (obpm == m_obpmOSMLocal) images[0] = new Pair<Image, string>(image, xmlDocument);
				else if (obpm == m_obpmOSMTiles) images[1] = new Pair<Image, string>(image, xmlDocument);
				else if (obpm == m_obpmOSMLocalText) images[2] = new Pair<Image, string>(image, xmlDocument);

				// The composite is built once the map and tiles are in, and the text too when it
				// is shown. With text off, slot 2 is neither waited for nor drawn, and a text image
				// arriving after the others builds no second composite.
				if (images[0] != null && images[1] != null && (!showText || images[2]!=null) && (showText || obpm != m_obpmOSMLocalText))
				{
					// When CALTAZO_DEBUG is "JA", the layers are also written to files before
					// being combined.
					if (System.Environment.GetEnvironmentVariable("CALTAZO_DEBUG") == "JA")
					{
						images[0].First.Save(@"C:\temp\image0.png");
						images[1].First.Save(@"C:\temp\oldImage.png");
						if (images[2] != null && images[2].First!=null) images[2].First.Save(@"C:\temp\image2.png");
					}

          try
          {
            // The composite is a copy of the base map with the map's size; tiles and text are
            // placed at the top-left corner, so the layers line up when all images share that
            // size. The source images stay in their slots and are disposed later by cleanup.
            Image composite = new Bitmap(images[0].First);
            System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage(composite);
            graphics.DrawImage(images[1].First, new Point(0, 0));
            if (showText && images[2].First != null) graphics.DrawImage(images[2].First, new Point(0, 0));
            graphics.Dispose();

            if (composite != null)
            {
              if (m_theCaller != null && m_imageCallbackName != null)
              {
                // If the XML merge below fails, the base map's XML is passed on as it is.
                string newXmlDocument = images[0].Second;

                try
                {
                  System.Xml.XmlDocument xmlDocument1 = new XmlDocument();
                  xmlDocument1.LoadXml(images[0].Second);
                  System.Xml.XmlNode node1 = xmlDocument1.SelectSingleNode("/CaltaZoBackgroundProvider/Copyright");
                  if (node1 != null)
                  {
                    System.Xml.XmlDocument xmlDocument2 = new XmlDocument();
                    xmlDocument2.LoadXml(images[1].Second);
                    System.Xml.XmlNode node2 = xmlDocument2.SelectSingleNode("/CaltaZoBackgroundProvider/Copyright");
                    if (node2 != null)
                    {
                      foreach (string key in new string[] { "Screen", "Printer" })
                      {
                        node1 = xmlDocument1.SelectSingleNode("/CaltaZoBackgroundProvider/Copyright/" + key);
                        node2 = xmlDocument2.SelectSingleNode("/CaltaZoBackgroundProvider/Copyright/" + key);
                        if (node1 != null && node2 != null)
                        {
                          foreach (System.Xml.XmlNode node in node2.ChildNodes)
                          {
                            System.Xml.XmlNode copiedNode = xmlDocument1.CreateNode(System.Xml.XmlNodeType.Element, node.Name, null);
                            copiedNode.InnerText = node.InnerText;
                            node1.AppendChild(copiedNode);
                          }
                        }
                      }
                    }
                    newXmlDocument = xmlDocument1.OuterXml;
                  }
                  else
                    newXmlDocument = images[1].Second;
                }
                catch (Exception exc)
                {
                  log.Warn(exc);
                }

                // Invokes the caller's method named by GpsSetImageCallback with the composite, the
                // caller's userdata and the merged XML; the composite is handed over and is not
                // disposed here.
                m_theCaller.GetType().InvokeMember(m_imageCallbackName, System.Reflection.BindingFlags.InvokeMethod, null, m_theCaller, new object[] { composite,userdataArr[1],newXmlDocument });
              }
              else
                composite.Dispose();
            }
          }
          catch (Exception exc)
          {
            log.Error(exc);
          }
				}

				// autocleanup
				lock (m_requestImages)
				{
					try
					{
						List<string> keysToRemove = new List<string>();
						foreach (string savedKey in m_requestImages.Keys)
						{
							// Tick strings of equal length compare in time order, so only requests
							// older than this one are removed; for example, key "1000" is dropped
							// when "1500" completes, and the current key stays.
							if (String.Compare(savedKey, imageKey) < 0)
							{
                images = m_requestImages[savedKey] as Pair<Image, string>[];
								if (images != null)
								{
                  foreach(Pair<Image,string> oldImage in images)
                    if (oldImage!=null && oldImage.First != null) oldImage.First.Dispose();
								}
								keysToRemove.Add(savedKey);
							}
						}
						foreach (string key in keysToRemove) m_requestImages.Remove(key);
					}
					catch (Exception exc)
					{
						log.Error(exc);
					}
				}
			}
			else if (image != null)
				image.Dispose();
		}

		#region IGpsBackgroundProvider Members

    /// <summary>
    /// Stops all three managers; fields that are null are skipped.
    /// </summary>
    void IGpsBackgroundProvider.GpsStopServer()
    {
      if (m_obpmOSMTiles != null)
        m_obpmOSMTiles.GpsStopServer();
      if (m_obpmOSMLocal != null)
        m_obpmOSMLocal.GpsStopServer();
      if (m_obpmOSMLocalText != null)
        m_obpmOSMLocalText.GpsStopServer();
    }

    Image IGpsBackgroundProvider.GpsGetBitmapExact(string xmlDocument, int hwnd, int canvasWidth, int canvasHeight, double utmNorth, double utmWest, double utmSouth, double utmEast)
    {
      // wird nicht verwendet
      throw new NotSupportedException();
    }

    /// <summary>
    /// Whether the text layer is requested and drawn; it is read when a request starts and when
    /// images arrive, and set by GpsInitialize and the GpsInitialXmlData setter.
    /// </summary>
    bool m_fTexteAnzeigen = true;

    string IGpsBackgroundProvider.GpsInitialize(int hwnd)
		{
      // TemporaryOwner wird benutzt, damit die MessageBox vom InvokeThreadHandler aus aufgerufen wird!
      DialogResult result = System.Windows.Forms.MessageBox.Show(new TemporaryOwner(hwnd), "Die Anzeige von Texten kann vorübergehend ausgeschaltet werden. Sollen Texte angezeigt werden?", "Anzeige von Texten", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question);
      m_fTexteAnzeigen = (result == System.Windows.Forms.DialogResult.Yes);
      // Marks the text choice as a change, so GpsPendingChanges reports true until
      // GpsIgnoreChanges.
      m_dtmLastChanges = DateTime.Now;
      return null;
		}
		#endregion

		#region IGpsBackgroundProviderAsync Members

    /// <summary>
    /// Unlike the other request methods, this one always asks all three managers. With text off,
    /// the text image is still collected but is neither awaited nor drawn.
    /// </summary>
    void IGpsBackgroundProviderAsync.GpsGetBitmapExactAsyncZ(string xmlDocument, object userdata, int hwnd, int canvasWidth, int canvasHeight, object zone, double utmNorth, double utmWest, double utmSouth, double utmEast)
    {
      string imageKey = DateTime.Now.Ticks.ToString();
      // Two requests within the same tick get the same key, and the later one replaces the slot
      // array.
      lock (m_requestImages) m_requestImages[imageKey] = new Pair<Image, string>[3];
      object userdataObj = new object[] { imageKey, userdata };
      foreach (OsmBackgroundProviderManager obpm in m_obpmList)
      {
        obpm.GpsGetBitmapExactAsyncZ(xmlDocument, userdataObj, hwnd, canvasWidth, canvasHeight, zone, utmNorth, utmWest, utmSouth, utmEast);
      }
    }

		void IGpsBackgroundProviderAsync.GpsGetBitmapExactAsync(string xmlDocument, object userdata, int hwnd, int canvasWidth, int canvasHeight, double utmNorth, double utmWest, double utmSouth, double utmEast)
		{
			string imageKey = DateTime.Now.Ticks.ToString();
			lock (m_requestImages) m_requestImages[imageKey] = new Pair<Image, string>[3];
			object userdataObj = new object[] { imageKey, userdata };
      int localProviderCount = 0;
			foreach (OsmBackgroundProviderManager obpm in m_obpmList)
			{
				// Managers whose GpsGuid matches the local-database GUID from GpsSetAdditionalData
				// are the base map and the text manager. With text off, the first match counts 1
				// and is requested, and the second match reaches 2 and ends the loop before the
				// text manager is asked. With text on, all three are requested.
				if (obpm.GpsGuid.ToLower() == "f12f60b4-43b1-493f-996d-df25ad691f35")
				{
					if (!m_fTexteAnzeigen)
					{
						localProviderCount++;
						if (localProviderCount == 2) break;
					}
				}
				obpm.GpsGetBitmapExactAsync(xmlDocument, userdataObj, hwnd, canvasWidth, canvasHeight, utmNorth, utmWest, utmSouth, utmEast);
			}
		}

		void IGpsBackgroundProviderAsync.GpsSetImageCallback(object theCaller, string imageCallbackName)
		{
			m_theCaller = theCaller;
			m_imageCallbackName = imageCallbackName;
		}

		#endregion

		#region IGpsBackgroundProviderPrintAware Members

		void IGpsBackgroundProviderPrintAware.GpsSetErrorCallback(object theCaller, string errorCallbackName)
		{
			m_theCaller = theCaller;
			m_errorCallbackName = errorCallbackName;
		}

		/// <summary>
		/// Runs synchronously: it starts the same three requests and then waits for their slots to
		/// fill. The result goes back through userdata, which must be an object[] with at least two
		/// elements: element 0 is set to "OK" and element 1 to the composite.
		/// </summary>
		ReturnCode IGpsBackgroundProviderPrintAware.GpsGetPrinterBitmap(string xmlDocument, object userdata, int hwnd, int canvasWidth, int canvasHeight, int utmZone, double utmNorth, double utmWest, double utmSouth, double utmEast)
		{
			try
			{
				string imageKey = DateTime.Now.Ticks.ToString();
				lock (m_requestImages) m_requestImages[imageKey] = new Pair<Image, string>[3];
				object userdataObj = new object[] { imageKey, userdata };
        int localProviderCount = 0;
				foreach (OsmBackgroundProviderManager obpm in m_obpmList)
				{
					if (obpm.GpsGuid.ToLower() == "f12f60b4-43b1-493f-996d-df25ad691f35")
					{
						if (!m_fTexteAnzeigen)
						{
							localProviderCount++;
							if (localProviderCount == 2) break;
						}
					}
					obpm.GpsGetBitmapExactAsyncZ(xmlDocument, userdataObj, hwnd, canvasWidth, canvasHeight, utmZone, utmNorth, utmWest, utmSouth, utmEast);
				}

				int limitInSeconds = 20;
				int sleepInterval = 500;
				Image previousImage = null;
				// 20 * 1000 / 500 gives 40 polls of 500 ms each, so it waits about 20 seconds
				// before reporting a timeout.
				for (int i=0;i<limitInSeconds*1000/sleepInterval;i++)
				{
					System.Threading.Thread.Sleep(sleepInterval);
					lock(m_requestImages)
					{
						Pair<Image, string>[] images = m_requestImages[imageKey] as Pair<Image, string>[];
						if (images != null)
						{
							// Unlike the callback, this check uses m_fTexteAnzeigen directly; with
							// text off, slot 2 is not awaited.
							if (images[0] != null && images[1] != null && (!m_fTexteAnzeigen || images[2]!=null))
							{
								// The composite is built only when two consecutive polls see the
								// same tile image, so a replacement tile image arriving in between
								// restarts the wait. The earliest result therefore comes on the
								// second poll, after about one second.
								if (images[1].First != previousImage) previousImage = images[1].First;
								else
								{
									// autocleanup
									lock (m_requestImages)
									{
										try
										{
											List<string> keysToRemove = new List<string>();
											foreach (string savedKey in m_requestImages.Keys)
											{
												if (String.Compare(savedKey, imageKey) < 0)
												{
													Pair<Image, string>[] oldImages = m_requestImages[savedKey] as Pair<Image, string>[];
													if (oldImages != null)
													{
														foreach (Pair<Image,string> image in oldImages) if (image!=null && image.First != null) image.First.Dispose();
													}
													keysToRemove.Add(savedKey);
												}
											}
											foreach (string key in keysToRemove) m_requestImages.Remove(key);
										}
										catch (Exception exc)
										{
											log.Error(exc);
										}
									}

									// Layers are combined in the same way as in
									// InternalImageCallback.
									Image retval = new Bitmap(images[0].First);
									Graphics graphics = Graphics.FromImage(retval);
									graphics.DrawImage(images[1].First, new Point(0, 0));
									if (m_fTexteAnzeigen && images[2].First != null) graphics.DrawImage(images[2].First, new Point(0, 0));
									graphics.Dispose();

									(userdata as object[])[0] = "OK";
									(userdata as object[])[1] = retval;
									return ReturnCode.OK;
								}
							}
						}
					}
				}

				// The same message is returned whether the slots never filled or the tile image
				// kept changing.
				return ReturnCode.Error("Die Zeitbeschränkung von " + limitInSeconds.ToString() + " Sekunden wurde überschritten.");
			}
			catch (Exception exc)
			{
				log.Error(System.Reflection.MethodBase.GetCurrentMethod().Name, exc);
				return ReturnCode.Error(exc.Message);
			}
		}

		#endregion

		#region IGpsProgramInformation Members

		string IGpsProgramInformation.GpsXmlData
		{
			get
			{
				try
				{
					StringBuilder sb = new StringBuilder(500);
					XmlStringWriter xsw = new XmlStringWriter("ISO-8859-1");
					sb.Append(xsw.InitialString);
					sb.Append(xsw.OpenTag("GpsBackgroundProvider", "nickname", "OSM-Plus"));

					sb.Append(xsw.InlineTag("Name", "OsmDatabasePlusHillshadingTiles"));
					sb.Append(xsw.InlineTag("Guid", "210D12E1-67D2-4CC4-9D18-1246476DA07F"));

					sb.Append(xsw.InlineTag("Description", "Von Mapnik gezeichnete Karte aus einer lokalen Datenbank, mit Schummerung."));

          sb.Append(xsw.OpenTag("Copyright"));
          string[] copyrightLines = new string[] {
            "Local PostgreSQL Server",
            "OpenStreetMap Data License: CCA-ShareAlike 2.0",
            "Level: NASA SRTM 3\" Grid, PD License",
            "Plus: OpenStreetMap Hill Shading"
          };
          foreach(string line in copyrightLines)
    					sb.Append(xsw.InlineTag("line",line));
          sb.Append(xsw.CloseTag());

          sb.Append(xsw.OpenTag("ToolTipText"));
          sb.Append(xsw.InlineTag("line", "Angaben zum Hintergrundbild:"));
          sb.Append(xsw.InlineTag("line", "Typ: OSM-Plus."));
          sb.Append(xsw.InlineTag("line", "Lokale Datenbank + OSM-Kacheln."));
          // The tile manager's tooltip lines are reused, skipping everything up to and including
          // its "Typ:" line; for example, lines "Angaben…", "Typ: X" and "Zoom 12" add only "Zoom
          // 12".
          string xmlString = m_obpmOSMTiles.GpsXmlData;
          if (xmlString != null)
          {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(xmlString);
            XmlNode node = xmlDoc.SelectSingleNode("GpsBackgroundProvider/ToolTipText");
            XmlNodeList nodes = node.SelectNodes("line");
            if (nodes != null)
            {
              bool start = false;
              foreach (XmlNode nd in nodes)
              {
                string s = nd.InnerXml;
                if (start) sb.Append(xsw.InlineTag("line", s));
                else if (s.StartsWith("Typ:")) start = true;
              }
            }
          }
          sb.Append(xsw.CloseTag());

          sb.Append(xsw.CloseTag());
					return sb.ToString();
				}
				catch
				{
				}
				return null;
			}
			set
			{
			}
		}

    #endregion

    #region IGpsBackgroundProviderAdditionalData Members

    /// <summary>
    /// Expects /Background/Provider elements, each with at least three "part" children holding
    /// name, GUID and provider XML. The local-database GUID configures both database managers, and
    /// the tile GUID configures the tile manager; GUIDs are compared ignoring case. A parse error
    /// is logged as a warning, and managers configured before the error keep their settings.
    /// </summary>
    void IGpsBackgroundProviderAdditionalData.GpsSetAdditionalData(string xmlDocumentString)
    {
      try
      {
        XmlDocument xmlDoc = new XmlDocument();
        xmlDoc.LoadXml(xmlDocumentString);

        XmlNodeList providerNodes = xmlDoc.SelectNodes("/Background/Provider");
        if (providerNodes != null)
        {
          foreach (XmlNode providerNode in providerNodes)
          {
            XmlNodeList parts = providerNode.SelectNodes("part");
            if (parts != null && parts.Count > 2)
            {
              string guid = parts[1] == null ? null : parts[1].InnerText;
              if (guid != null)
              {
                string name = parts[0].InnerText;
                string xml = parts[2].InnerText;
                if (string.Compare(guid, "F12F60B4-43B1-493f-996D-DF25AD691F35", true) == 0)
                {
                  m_obpmOSMLocal.GetBackgroundProvider(name, guid, xml);
                  // Both database managers use the same provider and differ only in the layer they
                  // request: GRUNDRISS here and TEXT for the text manager.
                  m_obpmOSMLocal.GpsInitialXmlData = "<OsmBackgroundProvider><Temp><Layers><layer>GRUNDRISS</layer></Layers></Temp></OsmBackgroundProvider>";
                  m_obpmOSMLocal.SetInternalImageCallback("GpsInternalImageCallback");
                  m_obpmOSMLocal.SetInternalErrorCallback("GpsInternalErrorCallback");
                  m_obpmOSMLocal.SetInternalNotificationCallback("GpsInternalNotificationCallback");
                  // Coordinate system and registry name are passed on only if they were set before
                  // this call; if they are set later, their setters forward them to all managers.
                  m_obpmOSMLocal.GpsSetCoordinateSystemName(m_crsName);
                  m_obpmOSMLocal.GpsSetRegistryName(m_regApplicationName);

                  m_obpmOSMLocalText.GetBackgroundProvider(name, guid, xml);
                  m_obpmOSMLocalText.GpsInitialXmlData = "<OsmBackgroundProvider><Temp><Layers><layer>TEXT</layer></Layers></Temp></OsmBackgroundProvider>";
                  m_obpmOSMLocalText.SetInternalImageCallback("GpsInternalImageCallback");
                  m_obpmOSMLocalText.SetInternalErrorCallback("GpsInternalErrorCallback");
                  m_obpmOSMLocalText.SetInternalNotificationCallback("GpsInternalNotificationCallback");
                  m_obpmOSMLocalText.GpsSetCoordinateSystemName(m_crsName);
                  m_obpmOSMLocalText.GpsSetRegistryName(m_regApplicationName);
                }
                else if (string.Compare(guid, "B198D0EE-241D-4AD6-A291-D0BC9AC23A24", true) == 0)
                {
                  m_obpmOSMTiles.GetBackgroundProvider(name, guid, xml);
                  // The tile manager gets fixed TileServer settings instead of settings from the
                  // host's XML.
                  m_obpmOSMTiles.GpsInitialXmlData = "<TileServer online=\"true\"><maps>8080</maps></TileServer>";
                  m_obpmOSMTiles.SetInternalImageCallback("GpsInternalImageCallback");
                  m_obpmOSMTiles.SetInternalErrorCallback("GpsInternalErrorCallback");
                  m_obpmOSMTiles.SetInternalNotificationCallback("GpsInternalNotificationCallback");
                  m_obpmOSMTiles.GpsSetCoordinateSystemName(m_crsName);
                  m_obpmOSMTiles.GpsSetRegistryName(m_regApplicationName);
                }
              }
            }
          }
        }
      }
      catch (Exception exc)
      {
        log.Warn(exc);
      }
    }

		/// <summary>
		/// Stores the name for later GpsSetAdditionalData calls and forwards it at once to all
		/// three managers.
		/// </summary>
		void IGpsBackgroundProviderAdditionalData.GpsSetCoordinateSystemName(string crsName)
		{
			m_crsName = crsName;
      log.Info("Koordinatensystemname wurde gesetzt zu: " + crsName);
      foreach (OsmBackgroundProviderManager obpm in m_obpmList) obpm.GpsSetCoordinateSystemName(crsName);
		}

		void IGpsBackgroundProviderAdditionalData.GpsSetNotificationCallback(object theCaller, string notificationCallbackName)
		{
			m_theCaller = theCaller;
			m_notificationCallbackName = notificationCallbackName;
		}

		void IGpsBackgroundProviderAdditionalData.GpsSetRegistryName(string registryName)
		{
			// Stores the registry name, forwards it to every manager and opens a RegistryEntry
			// under it.
			m_regApplicationName = registryName;
      foreach (OsmBackgroundProviderManager obpm in m_obpmList) obpm.GpsSetRegistryName(m_regApplicationName);
      m_regApplEntry = new RegistryEntry(m_regApplicationName);
		}

		void IGpsBackgroundProviderAdditionalData.GpsIgnoreChanges()
		{
			// Moving the saved time to now makes this class's own pending-change check false until
			// GpsInitialize runs again.
			m_dtmFileSaved = DateTime.Now;
      foreach (OsmBackgroundProviderManager obpm in m_obpmList) obpm.GpsIgnoreChanges();
		}

    bool IGpsBackgroundProviderAdditionalData.GpsPendingChanges
    {
      get
      {
        // Any manager with pending changes makes the whole provider report pending changes.
        foreach (OsmBackgroundProviderManager obpm in m_obpmList) if (obpm.GpsPendingChanges) return true;
        return m_dtmFileSaved < m_dtmLastChanges;
      }
    }

		/// <summary>
		/// The getter writes only the text option, as Texte anzeigen="1" or "0", under a root
		/// element carrying this class's GUID.
		/// </summary>
		string IGpsBackgroundProviderAdditionalData.GpsInitialXmlData
		{
			get
			{
				StringBuilder sb = new StringBuilder(500);
				XmlStringWriter xsw = new XmlStringWriter();
				sb.Append(xsw.OpenTag("OsmDatabasePlusHillshadingTiles", "name", "210D12E1-67D2-4CC4-9D18-1246476DA07F"));

				sb.Append(xsw.OpenTag("Options"));

				sb.Append(xsw.OpenTag("Texte","anzeigen",m_fTexteAnzeigen ? "1" : "0"));
				sb.Append(xsw.CloseTag()); // Texte

        sb.Append(xsw.CloseTag()); // Options

				sb.Append(xsw.CloseTag()); // OsmDatabasePlusHillshadingTiles
				return sb.ToString();
			}
			set
			{
				if (value != null)
				{
          XmlDocument xmlDoc = new XmlDocument();
          xmlDoc.LoadXml(value);
          // A root other than OsmDatabasePlusHillshadingTiles is treated as manager data and is
          // given to all three managers unchanged. A null value is ignored, and malformed XML
          // makes LoadXml throw out of the setter.
          XmlNode rootNode = xmlDoc.SelectSingleNode("OsmDatabasePlusHillshadingTiles");
					if (rootNode != null)
					{
						XmlNode options = rootNode.SelectSingleNode("Options");
						if (options != null)
						{
							XmlNode node = options.SelectSingleNode("Texte");
							if (node != null && node.Attributes != null)
							{
								XmlAttribute att = node.Attributes["anzeigen"];
								// Only "0" turns text off; "1" or any other value turns it on, and
								// a missing attribute leaves the current setting.
								if (att != null) m_fTexteAnzeigen = att.Value != "0";
							}
						}
					}
          else // zu wem gehören die Daten?
          {
            foreach (OsmBackgroundProviderManager obpm in m_obpmList) obpm.GpsInitialXmlData = value;
          }
				}
			}
		}
    /// <summary>
    /// True if any manager has an autosave pending, or if m_dtmLastChanges is later than the
    /// autosave time, which holds after GpsInitialize has run.
    /// </summary>
    public bool GpsPendingAutoSave
    {
      get
      {
        foreach (OsmBackgroundProviderManager obpm in m_obpmList) if (obpm.GpsPendingAutoSave) return true;
        return m_dtmAutoSaved < m_dtmLastChanges;
      }
    }
    #endregion

	}
}
