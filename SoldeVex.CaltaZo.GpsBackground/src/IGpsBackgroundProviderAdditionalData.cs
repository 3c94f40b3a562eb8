namespace SoldeVex.CaltaZo.GpsBackground {
    /// <summary>
    /// Zusatzdaten, die vor einem GpsGetBitmapExact-Aufruf gesetzt werden können.
    /// </summary>
    public interface IGpsBackgroundProviderAdditionalData {
        /// <summary>
        /// Setzt Zusatzdaten als XML.
        /// </summary>
        /// <param name="xmlDocumentString"></param>
        void GpsSetAdditionalData(string xmlDocumentString);
        /// <summary>
        /// Beschreibt genau, welches Koordinatensystem
        /// verwendet wird, z. B. EPSG:32632.
        /// </summary>
        /// <param name="crsName"></param>
        void GpsSetCoordinateSystemName(string crsName);
        /// <summary>
        /// Setzt den Aufrufer und den Namen des Benachrichtigungs-Callbacks.
        /// </summary>
        /// <param name="theCaller"></param>
        /// <param name="notificationCallbackName"></param>
        void GpsSetNotificationCallback(object theCaller, string notificationCallbackName);
        /// <summary>
        /// Setzt den Namen der Registry.
        /// </summary>
        /// <param name="registryName"></param>
        void GpsSetRegistryName(string registryName);
        /// <summary>
        /// Verwirft anstehende Änderungen.
        /// </summary>
        void GpsIgnoreChanges();
        /// <summary>
        /// Meldet, ob Änderungen anstehen.
        /// </summary>
        bool GpsPendingChanges {
            // Read by the host to decide whether settings must be saved.
            get;
        }
        /// <summary>
        /// Initiale XML-Daten.
        /// </summary>
        string GpsInitialXmlData{
            // Holds the XML configuration the provider starts with; the host may replace it before
            // requesting images.
            get;
            set;
        }
    }
}
