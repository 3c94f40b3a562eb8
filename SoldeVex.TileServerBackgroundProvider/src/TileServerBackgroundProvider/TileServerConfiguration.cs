/*
 * Reads optional provider settings from an XML file stored next to the executing assembly and
 * serves them by key through GetValue. The constructor loads the document once, and every later
 * lookup runs XPath queries against it and falls back to the caller's default when the file, the
 * node or a valid value is absent. For map definitions, NodeToData turns each Map element's
 * attributes into a TileServerMap. Parse errors inside a lookup are logged and never thrown, so
 * callers always receive either a parsed value or their default.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml;
using SoldeVex.Utilities;

namespace SoldeVex.TileServerBackgroundProvider
{
   public class TileServerConfiguration
   {
      /// <summary>
      /// Shared by the constructor and GetValue to log exceptions that are swallowed instead of
      /// rethrown.
      /// </summary>
      private static readonly log4net.ILog log =
          log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

      private const string cs_filename = "TileServerConfiguration.xml";

      /// <summary>
      ///   Falls die Datei nicht vorhanden ist, wird nur der default-Wert zurückgegeben.
      /// </summary>
      private XmlDocument m_xmlDocument = null;

      /// <summary>
      ///   Konstruktor.
      /// </summary>
      public TileServerConfiguration()
      {
         // Errors while locating or loading the file are logged, so constructing this object never
         // fails because of the configuration file.
         try
         {
            // Speicherort der DLL ist auch der Speicherort der XML-Datei.
            string filename = Assembly.GetExecutingAssembly().Location;
            string directoryName = Path.GetDirectoryName(filename);
            if (directoryName != null)
            {
               filename = Path.Combine(directoryName, cs_filename);
               // Without the file m_xmlDocument stays null, and GetValue then returns
               // defaultObject for every key.
               if (File.Exists(filename))
               {
                  m_xmlDocument = new XmlDocument();
                  m_xmlDocument.Load(filename);
               }
            }
         }
         catch (Exception exc)
         {
            log.Error(exc);
         }
      }

      /// <summary>
      ///   Anfrage aufgrund eines Index.
      /// </summary>
      /// <param name="key">Index.</param>
      /// <param name="defaultObject">Wenn Absenz den xml-Datei.</param>
      public object GetValue(string key, object defaultObject)
      {
         // r stays null for unknown keys and missing nodes, and the final ?? turns that into
         // defaultObject.
         object r = null;
         if (m_xmlDocument != null)
         {
            try
            {
               switch (key)
               {
                  // If Str.IsValid rejects the directory text, r stays null and the caller's
                  // default wins.
                  case "CALTAZO_GTS_CACHE":
                     {
                        XmlNode node = m_xmlDocument.SelectSingleNode("/TileServerBackgroundProvider/Cache/Directory");
                        if (node != null)
                           r = Str.IsValid(node.InnerText) ? node.InnerText : null;
                     }
                     break;

                  // Non-numeric text makes Convert.ToInt32 throw. The catch below logs it, and
                  // because r is still null, defaultObject is returned: "abc" gives the default.
                  case "DiskSpace":
                     {
                        XmlNode node = m_xmlDocument.SelectSingleNode("/TileServerBackgroundProvider/Cache/DiskSpace");
                        if (node != null)
                           r = Str.IsValid(node.InnerText) ? Convert.ToInt32(node.InnerText) : defaultObject;
                     }
                     break;

                  // The result is a List<TileServerMap[]> with base maps at index 0 and overlays
                  // at index 1. If there are base maps but no overlays, the list has only one
                  // entry, so callers must check Count.
                  case "Maps":
                     {
                        XmlNode node = m_xmlDocument.SelectSingleNode("/TileServerBackgroundProvider/TileServer");
                        if (node != null)
                        {
                           bool fValid = false;
                           // Jede Liste von Karten enthält:
                           // 0: Basiskarten
                           // 1: Overlays
                           List<TileServerMap[]> lists = new List<TileServerMap[]>();
                           XmlNode xmlNodeMaps = node.SelectSingleNode("Basiskarten");
                           if (xmlNodeMaps != null)
                           {
                              List<TileServerMap> baseMaps = new List<TileServerMap>();
                              XmlNodeList maps = xmlNodeMaps.SelectNodes("Map");
                              if (maps != null && maps.Count > 0)
                              {
                                 // fValid is set only when at least one base map exists, so
                                 // overlays alone are discarded and the default is returned
                                 // instead.
                                 fValid = true;
                                 foreach (XmlNode nodeMap in maps)
                                 {
                                    // Wird zwar momentan nicht benötigt, aber falls mal jemand Overlays als
                                    // Basiskarten umwidmen möchte...
                                    TileServerMap map = NodeToData(nodeMap, true);
                                    baseMaps.Add(map);
                                 }
                                 lists.Add(baseMaps.ToArray());
                              }
                           }
                           
                           xmlNodeMaps = node.SelectSingleNode("Overlays");
                           if (xmlNodeMaps != null)
                           {
                              List<TileServerMap> overlays = new List<TileServerMap>();
                              XmlNodeList maps = xmlNodeMaps.SelectNodes("Map");
                              if (maps != null && maps.Count > 0)
                              {
                                 foreach (XmlNode nodeMap in maps)
                                 {
                                    // Wird zwar momentan nicht benötigt, aber falls mal jemand Overlays als
                                    // Basiskarten umwidmen möchte...
                                    TileServerMap map = NodeToData(nodeMap, false);
                                    overlays.Add(map);
                                 }
                                 lists.Add(overlays.ToArray());
                              }
                           }

                           r = (fValid ? lists : null);
                        }
                     }
                     break;

                  // Comments are keyed by the "zu" attribute, and a duplicate key keeps the last
                  // text. A Bem without "zu" throws before r is assigned, so the whole table falls
                  // back to the default.
                  case "Bemerkungen":
                     {
                        XmlNode node = m_xmlDocument.SelectSingleNode("/TileServerBackgroundProvider/TileServer/Bemerkungen");
                        if (node != null)
                        {
                           Hashtable key2comment = new Hashtable();
                           XmlNodeList comments = node.SelectNodes("Bem");
                           if (comments != null)
                              foreach (XmlNode nodeCmt in comments)
                                 key2comment[nodeCmt.Attributes["zu"].InnerText] = nodeCmt.InnerText;
                           r = key2comment;
                        }
                     }
                     break;

                  case "Zoom":
                     {
                        m_xmlDocument.SelectSingleNode("/TileServerBackgroundProvider/TileServer/Zoom");
                     }
                     break;
               }
            }
            catch (Exception exc)
            {
               // An exception from NodeToData also lands here, before r is assigned, so one bad
               // Map element makes the entire "Maps" lookup return the default.
               log.Error(exc);
            }
         }

         return (r ?? defaultObject);
      }

      private TileServerMap NodeToData(XmlNode n, bool fIsBaseMap)
      {
         TileServerMap tsm = new TileServerMap();
         int tmpValue;
         if (int.TryParse(n.Attributes["gnav"].InnerText, out tmpValue))
            tsm.CaltaZoID = tmpValue;

         string tmpAttrib = (n.Attributes["cache"] == null ? null : n.Attributes["cache"].InnerText);
         if (tmpAttrib != null)
            if (int.TryParse(tmpAttrib, out tmpValue)) tsm.CacheID = tmpValue;

         if (int.TryParse(n.Attributes["keep"].InnerText, out tmpValue))
            tsm.Keep = tmpValue;

         // Only the value 1 enables offline-only mode. Any other integer, such as 0 or 2, sets it
         // to false.
         if (n.Attributes["offline"] != null)
            if (int.TryParse(n.Attributes["offline"].InnerText, out tmpValue))
               tsm.UseOfflineOnly = (tmpValue == 1);

         tsm.SetZoom(n.Attributes["zoom"].InnerText);
         tsm.Name = n.Attributes["name"].InnerText;

         // Only the first character counts: "1" or "10" set Order to false, and any other value
         // leaves it unchanged.
         tmpAttrib = (n.Attributes["x"] == null ? null : n.Attributes["x"].InnerText);
         if (tmpAttrib != null)
         {
            if (tmpAttrib.Length > 0)
            {
               // 0=Order, 1= x-Koordinate von oben links
               if (tmpAttrib[0] == '1')
                  tsm.Order = false;
            }
         }
         tmpAttrib = (n.Attributes["p"] == null ? null : n.Attributes["p"].InnerText);
         if (tmpAttrib != null)
            if (int.TryParse(tmpAttrib, out tmpValue)) tsm.Priority = tmpValue;
         tsm.Url = n.Attributes["url"].InnerText;
         if (n.Attributes["copyright"] != null)
         {
            string tmpCopyright = Str.ToNull(n.Attributes["copyright"].InnerText);
            if (tmpCopyright != null)
            {
               // Der aktuelle Copyright-String ist wie folgt aufgebaut:
               // (c) <a href="http://www.osm.org/about/" target="_blank">OpenStreetMap contributors</a>
               string year = DateTime.Today.Year.ToString();
               // "MMMM" gives the full month name in the current culture, so the substituted text
               // depends on the thread's culture.
               string month = DateTime.Today.ToString("MMMM");
               tmpCopyright = tmpCopyright.Replace("$$YEAR$$", year).Replace("$$MONTH$$", month);
               // Es können mehrere Quellen angegeben werden, die mit || trennbar sind.
               string[] copyright = tmpCopyright.Split(new[] { "||" }, StringSplitOptions.RemoveEmptyEntries);
               // Die normale Quellenangabe enthält den Link zur Quelle.
               string[] text,                 // Array 1, muss vorhanden sein
                        altText;              // Array 2, wahlfreier Inhalt, gleich Array 1 falls nicht angegeben
               if (copyright.Length == 2)
               {
                  // Die alternative URL soll mit menschenfreundlichem Text angezeigt werden.
                  text = copyright[0].Split(new[] { '|' });
                  altText = copyright[1].Split(new[] { '|' });
               }
               else
                  text = altText = copyright[0].Split(new[] { '|' });
               tsm.Copyright = new Pair<string[], string[]>(text, altText);
            }
         }

         // The flag comes from GetValue: true for entries under Basiskarten and false for entries
         // under Overlays.
         tsm.IsBaseMap = fIsBaseMap;

         return tsm;
      }
   }
}
