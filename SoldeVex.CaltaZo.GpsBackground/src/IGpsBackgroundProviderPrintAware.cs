using System.Drawing.Printing;
using SoldeVex.Utilities;
#pragma warning disable 1591

namespace SoldeVex.CaltaZo.GpsBackground {
    /// <summary>
    /// Unterstützung für das Drucken des Hintergrundes.
    /// </summary>
    public interface IGpsBackgroundProviderPrintAware {
        /// <summary>
        /// Setzt den Aufrufer und den Namen des Fehler-Callbacks.
        /// </summary>
        /// <param name="theCaller"></param>
        /// <param name="errorCallbackName"></param>
        void GpsSetErrorCallback(object theCaller, string errorCallbackName);
        /// <summary>
        /// Holt Hintergrund-Bild ab.
        /// </summary>
        /// <param name="xmlDocument">Datenaustausch</param>
        /// <param name="userdata">Zum Identifizieren des Durchlaufes</param>
        /// <param name="hwnd">Handle des aufrufenden Fensters</param>
        /// <param name="canvasWidth">Bildbreite</param>
        /// <param name="canvasHeight">Bildhöhe</param>
        /// <param name="utmZone">UTM-Zone (als int-Wert)</param>
        /// <param name="utmEast">Rechte Grenze in UTM-Zone</param>
        /// <param name="utmWest">Linke Grenze in UTM-Zone</param>
        /// <param name="utmNorth">Obere Grenze in UTM-Zone</param>
        /// <param name="utmSouth">Untere Grenze in UTM-Zone</param>
        ReturnCode GpsGetPrinterBitmap(string xmlDocument, object userdata, int hwnd, int canvasWidth,
            int canvasHeight, int utmZone, double utmNorth, double utmWest, double utmSouth, double utmEast
            );
    }
}
