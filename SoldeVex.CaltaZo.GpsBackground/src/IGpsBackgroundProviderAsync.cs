/*
 * Suppresses the missing-XML-documentation warning for this interface, which requests images
 * asynchronously: a caller object and callback name are set via GpsSetImageCallback, and requests
 * pass userdata.
 */
#pragma warning disable 1591

namespace SoldeVex.CaltaZo.GpsBackground {
    /// <summary>
    /// Asynchrone Anforderung von Bildern.
    /// </summary>
    public interface IGpsBackgroundProviderAsync {
        void GpsGetBitmapExactAsync(string xmlDocument, object userdata, int hwnd, int canvasWidth, int canvasHeight,
            double utmNorth, double utmWest, double utmSouth, double utmEast);
        void GpsGetBitmapExactAsyncZ(string xmlDocument, object userdata, int hwnd, int canvasWidth, int canvasHeight,
            object utmZone, double utmNorth, double utmWest, double utmSouth, double utmEast);
        void GpsSetImageCallback(object theCaller, string imageCallbackName);
    }
}
