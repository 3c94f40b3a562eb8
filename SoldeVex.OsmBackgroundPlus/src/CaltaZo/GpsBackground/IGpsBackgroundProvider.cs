/*
 * Declares the optional contracts a background map provider can implement: a synchronous bitmap
 * request with start and stop, extra configuration with change tracking, asynchronous requests
 * answered through a callback, auto-save state, printing with an error callback, program XML data,
 * and tile requests by zoom level. Callbacks are registered as a caller object plus a method name,
 * not as a delegate. Map extents come as UTM north, west, south and east bounds, or, for tiles, as
 * a zoom and one east/north point.
 */
using System.Drawing;
using SoldeVex.OsmBackgroundPlus;
using SoldeVex.Utilities;

namespace SoldeVex.CaltaZo.GpsBackground {
    public interface IGpsBackgroundProvider {
        // xmldocument must not be null
        // we provide an empty string for initial starting up
        Image GpsGetBitmapExact(string xmlDocument,
             int hwnd, int canvasWidth, int  canvasHeight,
            double utmNorth, double utmWest, double utmSouth, double utmEast);
        string GpsInitialize(int hwnd);
        void GpsStopServer();
    }

    public interface IGpsBackgroundProviderAdditionalData {
        void GpsSetAdditionalData(string xmlDocumentString);
        void GpsSetCoordinateSystemName(string crsName);
        void GpsSetNotificationCallback(object theCaller, string notificationCallbackName);
        void GpsSetRegistryName(string registryName);
        void GpsIgnoreChanges();
        bool GpsPendingChanges { get; }
        string GpsInitialXmlData { get; set; }
    }

    public interface IGpsBackgroundProviderAsync {
        void GpsGetBitmapExactAsync(string xmlDocument, object userdata,
             int hwnd, int canvasWidth, int canvasHeight,
            double utmNorth, double utmWest, double utmSouth, double utmEast);
        /// <summary>
        /// Same request as GpsGetBitmapExactAsync plus a UTM zone typed as object, whereas the
        /// printing request takes the zone as an int.
        /// </summary>
        void GpsGetBitmapExactAsyncZ(string xmlDocument, object userdata,
             int hwnd, int canvasWidth, int canvasHeight,
            object utmZone,
            double utmNorth, double utmWest, double utmSouth, double utmEast);
        /// <summary>
        /// OsmBackgroundProviderManager registers itself here with a method name its own caller
        /// supplies; its GpsInternalImageCallback takes an Image, the request's userdata and an XML
        /// string.
        /// </summary>
        void GpsSetImageCallback(object theCaller, string imageCallbackName);
    }

    public interface IGpsBackgroundProviderAutoSave {
        void GpsIgnoreAutoSave();
        bool GpsPendingAutoSave { get; }
    }

    public interface IGpsBackgroundProviderPrintAware {
        void GpsSetErrorCallback(object theCaller, string errorCallbackName);
        ReturnCode GpsGetPrinterBitmap(string xmlDocument, object userdata,
             int hwnd, int canvasWidth, int canvasHeight,
            int utmZone,
            double utmNorth, double utmWest, double utmSouth, double utmEast);
    }

    public interface IGpsProgramInformation {
        string GpsXmlData { get; set; }
    }

    public interface IGpsTileServer {
        void GpsGetScreenBitmap(string xmlDocument, object userdata,
             int canvasWidth, int canvasHeight,
             int zoom, double utmEast, double utmNorth);
        void GpsGetPrinterBitmap(string xmlDocument, object userdata,
             int canvasWidth, int canvasHeight,
             int zoom, double utmEast, double utmNorth);
        double GpsGetScale(int zoomstufe, double utmEast, double utmNorth);
    }

    public interface IGpsTileServer2 {
        string[] GpsGetCurrentMaps();
    }
}
