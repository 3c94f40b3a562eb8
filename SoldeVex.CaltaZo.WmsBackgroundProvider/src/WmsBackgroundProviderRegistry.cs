/*
 * Keeps a list of web map services: each registered name is a value under a registry entry, and
 * that value names an XML file in the user's application data folder holding the service's
 * serialized capability object. RegisterWms writes the file before the registry value, and
 * UnregisterWms removes the value before the file. Lookups first check the name against the
 * registry list and then read the file. Read methods return null instead of throwing when a name
 * is unknown, the list is absent or a file cannot be parsed.
 */
using System;
using System.Reflection;
using System.IO;
using System.Windows.Forms;
using System.Xml.Serialization;
using SoldeVex.Utilities;
using SoldeVex.Windows.Utilities;

namespace SoldeVex.CaltaZo.WmsBackgroundProvider
{
    class WmsBackgroundProviderRegistry
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Both entries are static, so every instance of this class reads and writes the same
        /// registry keys.
        /// </summary>
        private static RegistryEntry m_wmsRegEntryBackgroundProvider = new RegistryEntry(@"WmsBackgroundProvider");
        private static RegistryEntry m_wmsRegEntryWebMapService = new RegistryEntry(@"WmsBackgroundProvider\WebMapService");

        public RegistryEntry BackgroundProvider
        {
            get { return m_wmsRegEntryBackgroundProvider; }
        }

        public RegistryEntry WebMapService
        {
            get { return m_wmsRegEntryWebMapService; }
        }

        /// <summary>
        /// If registryName is empty it is set to wmsName, so the stored object carries the name it
        /// was saved under; RefreshRegisteredWms later uses that name to overwrite the same file.
        /// Returns only the file name, e.g. "Demo.xml" for "Demo", not the full path, and
        /// RegisterWms stores exactly that string in the registry.
        /// </summary>
        public static string xmlSerialize(WmsBackgroundProviderCapability wmsBackgroundProviderCapability, string wmsName)
        {
            if (wmsBackgroundProviderCapability.registryName.Equals(""))
                wmsBackgroundProviderCapability.registryName = wmsName;

            // xmlDeserialize uses the same default namespace string when reading these files back.
            XmlSerializer serializer = new XmlSerializer(typeof(WmsBackgroundProviderCapability), "SoldeVex.CaltaZo.WmsBackgoundProvider");

            string WmsBackgroundProviderPath = System.Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            string WmsBackgroundProviderDirectory = WmsBackgroundProviderPath + @"\CaltaZo\WmsBackgroundProvider";

            // erst mal schauen, ob das Verzeichnis da ist
            if (!System.IO.Directory.Exists(WmsBackgroundProviderDirectory))
                new DirectoryInfo(WmsBackgroundProviderDirectory).Create();

            // wmsName goes straight into the file name, so it must be valid in a Windows path. The
            // stream is closed also when Serialize throws.
            using (FileStream outfile = new FileStream(WmsBackgroundProviderDirectory + Path.DirectorySeparatorChar + wmsName + @".xml", FileMode.Create, FileAccess.Write))
                serializer.Serialize(outfile, wmsBackgroundProviderCapability);

            return wmsName + ".xml";
        }

        /// <summary>
        /// Returns null when the file does not exist. A file that exists but cannot be parsed
        /// throws, and the stream is closed.
        /// </summary>
        public static WmsBackgroundProviderCapability xmlDeserialize(String wmsFilename)
        {
            // The directory is built the same way as in xmlSerialize, so wmsFilename is expected
            // to be a bare name as returned by it.
            string WmsBackgroundProviderPath = System.Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            string WmsBackgroundProviderDirectory = WmsBackgroundProviderPath + @"\CaltaZo\WmsBackgroundProvider";

            if (!System.IO.File.Exists(WmsBackgroundProviderDirectory + Path.DirectorySeparatorChar + wmsFilename))
                return null;

            object obj;
            using (FileStream infile = new FileStream(Path.Combine(WmsBackgroundProviderDirectory, wmsFilename), FileMode.Open, FileAccess.Read))
            {
                XmlSerializer serializer = new XmlSerializer(typeof(WmsBackgroundProviderCapability), "SoldeVex.CaltaZo.WmsBackgoundProvider");
                obj = serializer.Deserialize(infile);
            }

            return (WmsBackgroundProviderCapability)obj;
        }

        /// <summary>
        /// The comparison ignores case, so "demo" matches a registered "DEMO"; a null list from the
        /// registry counts as no match.
        /// </summary>
        public bool IsKnownWMS(string wmsName)
        {
            string[] registeredWMS = m_wmsRegEntryBackgroundProvider.GetSubValueList(@"WebMapService", null);

            if (registeredWMS == null)
                return false;

            for (int i = 0; i < registeredWMS.Length; i++)
                if (registeredWMS[i].ToLower().Equals(wmsName.ToLower()))
                    return true;

            return false;
        }

        /// <summary>
        /// If serialization throws, the registry value is never set, so the name does not appear in
        /// the list.
        /// </summary>
        public void RegisterWms(WmsBackgroundProviderCapability WmsBackgroundProviderCapability, String wmsName)
        {
            string xmlFileName = xmlSerialize(WmsBackgroundProviderCapability, wmsName);
            m_wmsRegEntryWebMapService.SetValue(wmsName, xmlFileName);
        }
        /// <summary>
        /// Rewrites registryName + ".xml" without touching the registry, so lookups only see the
        /// new content when that file name matches the stored registry value.
        /// </summary>
        public void RefreshRegisteredWms(WmsBackgroundProviderCapability WmsBackgroundProviderCapability)
        {
            xmlSerialize(WmsBackgroundProviderCapability, WmsBackgroundProviderCapability.registryName);
        }

        /// <summary>
        /// Returns false when the name is not registered or deleting the file throws; a file that
        /// is already missing is logged and still reported as success. Because the registry value
        /// is removed first, a failed delete leaves the file on disk while the name is no longer
        /// listed.
        /// </summary>
        public bool UnregisterWms(String wmsName)
        {
            if (IsKnownWMS(wmsName))
            {
                m_wmsRegEntryWebMapService.DeleteValue(wmsName);
                try
                {
                    string xmlFileName = wmsName + ".xml";

                    string WmsBackgroundProviderPath = System.Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                    string WmsBackgroundProviderDirectory = WmsBackgroundProviderPath + @"\CaltaZo\WmsBackgroundProvider";

                    if (!System.IO.File.Exists(WmsBackgroundProviderDirectory + Path.DirectorySeparatorChar + xmlFileName))
                    {
                        log.Error("Datei " + WmsBackgroundProviderDirectory + @"" + Path.DirectorySeparatorChar + xmlFileName + " nicht gefunden, löschen der Datei konnte nicht ausgeführt werden.");
                        return true;
                    }
                    System.IO.File.Delete(WmsBackgroundProviderDirectory + Path.DirectorySeparatorChar + xmlFileName);
                }
                catch (Exception e)
                {
                    log.Error(MethodBase.GetCurrentMethod().Name, e);
                    return false;
                }
                return true;
            }
            return false;
        }

        public string[] GetWmsList()
        {
            string[] registeredWMS = m_wmsRegEntryBackgroundProvider.GetSubValueList(@"WebMapService", null);
            return registeredWMS;
        }

        /// <summary>
        /// The file name is read from the registry value rather than derived from the name. A parse
        /// error is logged as a warning and turned into null.
        /// </summary>
        public WmsBackgroundProviderCapability GetWmsBackgroundProviderCapability(string name)
        {
            if (name == null || name.Equals(""))
                return null;
            if (!IsKnownWMS(name))
                return null;
            string fileName = m_wmsRegEntryWebMapService.GetValue(name, null);

            try
            {
                return xmlDeserialize(fileName);
            }
            catch (Exception e)
            {
                log.Warn("WmsBackgroundProviderCapability.xmlDeserialize(" + fileName + "): ", e);
                return null;
            }
        }

        /// <summary>
        /// The result has the same length and order as GetWmsList, and an entry is null where that
        /// service's file is missing or unreadable.
        /// </summary>
        public WmsBackgroundProviderCapability[] GetAllWmsBackgroundProviderCapabilities()
        {
            string[] wmsNames = GetWmsList();
            if (wmsNames == null)
                return null;
            WmsBackgroundProviderCapability[] wmsCaps = new WmsBackgroundProviderCapability[wmsNames.Length ];
            for (int i = 0; i < wmsNames.Length; i++)
                wmsCaps[i] = GetWmsBackgroundProviderCapability(wmsNames[i]);
            return wmsCaps;
        }

    }
}
