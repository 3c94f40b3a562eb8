/*
 * Adapts the host's background-provider interfaces to a single WmsBackgroundProviderServices
 * object that it owns. The synchronous bitmap call returns nothing. The asynchronous and printer
 * calls store the request's userdata on that object and then ask it for the map. The asynchronous
 * call passes failures to the error callback, while the printer call returns them as a ReturnCode.
 * Configuration text passes through GpsInitialXmlData and GpsXmlData. A pending-change flag,
 * raised by GpsInitialize, stays up until the host calls GpsIgnoreChanges.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Runtime.InteropServices;

using SoldeVex.CaltaZo.GpsBackground;
using SoldeVex.Utilities;

namespace SoldeVex.CaltaZo.WmsBackgroundProvider
{
	/// <summary>
	/// Hintergrundbild-Provider für Karten eines Web Map Service (WMS), über einen
	/// WmsBackgroundProviderServices.
	/// </summary>
	[ComVisible(false)]
	[Guid("09E7FE1B-3D8A-40E3-B134-B15758660875")]
	public class WmsBackgroundProviderNC : IGpsBackgroundProvider, IGpsBackgroundProviderAsync, IGpsBackgroundProviderPrintAware, IGpsProgramInformation, IGpsBackgroundProviderAdditionalData
	{
		private static readonly log4net.ILog log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		public const string ImplementedCategoriesGuid = "{8422AF4F-C66A-43e0-A7E1-1D50F631661A}";

		/// <summary>
		/// Shared by every call. Userdata is a single property on it, so a map request runs with
		/// whatever userdata was stored last.
		/// </summary>
		private readonly WmsBackgroundProviderServices m_wmsBackgroundProviderServices = new WmsBackgroundProviderServices();

		/// <summary>
		/// Set when the service dialog was shown, so that the host keeps the chosen service.
		/// </summary>
		private bool m_fPendingChanges = false;

		#region IGpsBackgroundProvider

		void IGpsBackgroundProvider.GpsStopServer()
		{
		}

		/// <summary>
		/// Images come from the asynchronous and the printer calls only.
		/// </summary>
		Image IGpsBackgroundProvider.GpsGetBitmapExact(string xmlDocument, int hwnd, int canvasWidth, int canvasHeight, double utmNorth, double utmWest, double utmSouth, double utmEast)
		{
			return null;
		}

		string IGpsBackgroundProvider.GpsInitialize(int hwnd)
		{
			// Raised before the dialog call, so the flag is set even when that call fails or is
			// cancelled.
			m_fPendingChanges = true;
			return m_wmsBackgroundProviderServices.WmsBackgroundProviderGpsInitializeCall(hwnd);
		}

		#endregion

		#region IGpsBackgroundProviderAsync

		void IGpsBackgroundProviderAsync.GpsGetBitmapExactAsync(string xmlDocument, object userdata, int hwnd, int canvasWidth, int canvasHeight, double utmNorth, double utmWest, double utmSouth, double utmEast)
		{
			try
			{
				// Stored before the map call so that the call works with this request's userdata.
				m_wmsBackgroundProviderServices.Userdata = userdata;
				ReturnCode rc = m_wmsBackgroundProviderServices.WmsBackgroundProviderGetMapCall(xmlDocument, hwnd, canvasWidth, canvasHeight, utmNorth, utmWest, utmSouth, utmEast);
				// A non-OK return is not an exception, so its messages are sent to the error
				// callback here. A thrown exception is logged under this method's name, and its
				// message goes the same way.
				if (rc.Code != ReturnCode.retCodes.OK)
					m_wmsBackgroundProviderServices.InvokeErrorCallback(rc.Messages);
			}
			catch (Exception e)
			{
				log.Error(MethodBase.GetCurrentMethod().Name, e);
				m_wmsBackgroundProviderServices.InvokeErrorCallback(e.Message);
			}
		}

		/// <summary>
		/// The zone is taken from the eastings, as in the request without it.
		/// </summary>
		void IGpsBackgroundProviderAsync.GpsGetBitmapExactAsyncZ(string xmlDocument, object userdata, int hwnd, int canvasWidth, int canvasHeight, object utmZone, double utmNorth, double utmWest, double utmSouth, double utmEast)
		{
			((IGpsBackgroundProviderAsync)this).GpsGetBitmapExactAsync(xmlDocument, userdata, hwnd, canvasWidth, canvasHeight, utmNorth, utmWest, utmSouth, utmEast);
		}

		void IGpsBackgroundProviderAsync.GpsSetImageCallback(object theCaller, string imageCallbackName)
		{
			m_wmsBackgroundProviderServices.GpsSetImageCallbackName(theCaller, imageCallbackName);
		}

		#endregion

		#region IGpsBackgroundProviderPrintAware

		void IGpsBackgroundProviderPrintAware.GpsSetErrorCallback(object theCaller, string errorCallbackName)
		{
			m_wmsBackgroundProviderServices.GpsSetErrorCallbackName(theCaller, errorCallbackName);
		}

		ReturnCode IGpsBackgroundProviderPrintAware.GpsGetPrinterBitmap(string xmlDocument, object userdata, int hwnd, int canvasWidth, int canvasHeight, int utmZone, double utmNorth, double utmWest, double utmSouth, double utmEast)
		{
			try
			{
				m_wmsBackgroundProviderServices.Userdata = userdata;
				// Unlike the asynchronous call, failures reach the caller as the returned code,
				// and the error callback is not used.
				return m_wmsBackgroundProviderServices.WmsBackgroundProviderGetMapCall(xmlDocument, hwnd, canvasWidth, canvasHeight, utmNorth, utmWest, utmSouth, utmEast);
			}
			catch (Exception e)
			{
				log.Error(MethodBase.GetCurrentMethod().Name, e);
				return ReturnCode.Error(e.Message);
			}
		}

		#endregion

		#region IGpsProgramInformation

		string IGpsProgramInformation.GpsXmlData
		{
			get { return m_wmsBackgroundProviderServices.XmlData; }
			// Ignores the value; the program information always comes from the services object.
			set { }
		}

		#endregion

		#region IGpsBackgroundProviderAdditionalData

		void IGpsBackgroundProviderAdditionalData.GpsSetAdditionalData(string xmlDocumentString)
		{
		}

		void IGpsBackgroundProviderAdditionalData.GpsSetCoordinateSystemName(string crsName)
		{
			// Logs the name only when the services object reports it as taken.
			if (m_wmsBackgroundProviderServices.GpsSetCoordinateSystemName(crsName))
				log.Info("Koordinatensystemname wurde gesetzt zu: " + crsName);
		}

		void IGpsBackgroundProviderAdditionalData.GpsSetNotificationCallback(object theCaller, string notificationCallbackName)
		{
		}

		void IGpsBackgroundProviderAdditionalData.GpsSetRegistryName(string registryName)
		{
		}

		void IGpsBackgroundProviderAdditionalData.GpsIgnoreChanges()
		{
			m_fPendingChanges = false;
		}

		bool IGpsBackgroundProviderAdditionalData.GpsPendingChanges
		{
			get { return m_fPendingChanges; }
		}

		string IGpsBackgroundProviderAdditionalData.GpsInitialXmlData
		{
			get { return m_wmsBackgroundProviderServices.InitialXmlData; }
			// Passed straight through in both directions, so the services object keeps the saved
			// configuration.
			set { m_wmsBackgroundProviderServices.InitialXmlData = value; }
		}

		#endregion
	}
}
