using System.EnterpriseServices;
using System.Drawing;

using SoldeVex.Utilities;

namespace SoldeVex.CaltaZo.GpsBackground {
    /// <summary>
    /// Grundfunktionen eines Anbieters von Hintergrundbildern.
    /// </summary>
    public interface IGpsBackgroundProvider {
        /// <summary>
        /// Gets the image of the specified gps bounding area.
        /// </summary>
        /// <param name="xmlDocument">Erweiterte Konfiguration</param>
        /// <param name="hwnd">Handle of calling window</param>
        /// <param name="canvasWidth">Width of canvas in pixel</param>
        /// <param name="canvasHeight">Height of canvas in pixel</param>
        /// <param name="utmNorth">MOST NORTHERN PART OF BOUNDING BOX</param>
        /// <param name="utmWest">MOST WESTERN PART OF BOUNDING BOX</param>
        /// <param name="utmSouth">MOST SOUTHERN PART OF BOUNDING BOX</param>
        /// <param name="utmEast">MOST EASTERN PART OF BOUNDING BOX</param>
        Image GpsGetBitmapExact(string xmlDocument, int hwnd, int canvasWidth, int canvasHeight,
            double utmNorth, double utmWest, double utmSouth, double utmEast);
        /// <summary>
        /// Initializes access to the GPS server.
        /// </summary>
        /// <param name="hwnd">Handle of calling window</param>
        /// <returns>XML-Dokument</returns>
        string GpsInitialize(int hwnd);
        /// <summary>
        /// Stops server (for unload)
        /// </summary>
        void GpsStopServer();
    }
}
