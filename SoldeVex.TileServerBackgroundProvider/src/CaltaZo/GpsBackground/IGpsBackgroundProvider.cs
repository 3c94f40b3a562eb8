/*
 * Declares the contracts for a GPS map-background provider and a tile server, as interfaces only
 * with no implementation. Callers register callbacks as an object plus a method name string, for
 * images, notifications and errors. The bitmap requests return void in the async variants, which
 * take a caller-supplied userdata object. Plain calls return an Image, a ReturnCode or a String.
 * Requests give the canvas size in pixels and either a UTM bounding box (north, west, south, east)
 * or a zoom level with a single east/north point.
 */
using System;
using System.Drawing;

namespace SoldeVex.CaltaZo.GpsBackground
{
	using ReturnCode = SoldeVex.Utilities.ReturnCode;

	public interface IGpsBackgroundProvider
	{
		Image GpsGetBitmapExact(String xmlDocument, int hwnd, int canvasWidth, int canvasHeight, double utmNorth, double utmWest, double utmSouth, double utmEast);
		String GpsInitialize(int hwnd);
		void GpsStopServer();
	};

	public interface IGpsBackgroundProviderAsync
	{
		void GpsSetImageCallback(Object theCaller, String imageCallbackName);
		void GpsGetBitmapExactAsync(String xmlDocument, Object userdata, int hwnd, int canvasWidth, int canvasHeight, double utmNorth, double utmWest, double utmSouth, double utmEast);
		/// <summary>
		/// Differs from GpsGetBitmapExactAsync only by the utmZone argument, typed Object here but
		/// int in GpsGetPrinterBitmap.
		/// </summary>
		void GpsGetBitmapExactAsyncZ(String xmlDocument, Object userdata, int hwnd, int canvasWidth, int canvasHeight, Object utmZone, double utmNorth, double utmWest, double utmSouth, double utmEast);
	};

	public interface IGpsBackgroundProviderAdditionalData
	{
		void GpsSetNotificationCallback(Object theCaller, String notificationCallbackName);

		String GpsInitialXmlData { get; set; }

		void GpsSetCoordinateSystemName(String crsName);

		void GpsSetRegistryName(String registryName);

		void GpsIgnoreChanges();

		bool GpsPendingChanges { get; }

		void GpsSetAdditionalData(String xmlDocumentString);
	};

	public interface IGpsBackgroundProviderAutoSave
	{
		void GpsIgnoreAutoSave();
		bool GpsPendingAutoSave { get; }
	}

	public interface IGpsBackgroundProviderPrintAware
	{
		void GpsSetErrorCallback(Object theCaller, String errorCallbackName);
		ReturnCode GpsGetPrinterBitmap(String xmlDocument, Object userdata, int hwnd, int canvasWidth, int canvasHeight, int utmZone, double utmNorth, double utmWest, double utmSouth, double utmEast);
	};

	public interface IGpsProgramInformation
	{
		String GpsXmlData { get; set; }
	};

	public interface IGpsTileServer
	{
		void GpsGetScreenBitmap(String xmlDocument, Object userdata, int canvasWidth, int canvasHeight, int zoom, double utmEast, double utmNorth);
		void GpsGetPrinterBitmap(String xmlDocument, Object userdata, int canvasWidth, int canvasHeight, int zoom, double utmEast, double utmNorth);
		/// <summary>
		/// Takes a zoom level and a point, so the scale it reports may depend on position as well
		/// as zoom.
		/// </summary>
		double GpsGetScale(Int32 zoomstufe, double utmEast, double utmNorth);
	};

	public interface IGpsTileServer2
	{
		string[] GpsGetCurrentMaps();
	};
}
