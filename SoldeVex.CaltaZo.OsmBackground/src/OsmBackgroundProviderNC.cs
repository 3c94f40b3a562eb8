using System;
using System.Collections;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Text;
using System.Reflection;
using System.Windows.Forms;

using log4net;

using SoldeVex.Utilities;
using SoldeVex.Windows.Utilities;

using SoldeVex.CaltaZo.GpsBackground;

#pragma warning disable 1591

namespace SoldeVex.CaltaZo.OsmBackground
{
	/// <summary>
	/// Hintergrundbild-Provider für OSM-Karten aus einer lokalen Datenbank.
	/// </summary>
	[ComVisible(false)]
	[Guid("F12F60B4-43B1-493f-996D-DF25AD691F35")]
	public class OsmBackgroundProviderNC : IGpsBackgroundProvider, IGpsBackgroundProviderAsync, IGpsBackgroundProviderPrintAware, IGpsProgramInformation, IGpsBackgroundProviderAdditionalData
	{
		#region Log-Element

		/// <summary>
		/// Referenz auf den log4net-Logger.
		/// </summary>
		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		#endregion Log-Element

		#region Komponenten

		private OsmBackgroundProviderService m_osmBackgroundProviderService;

		#endregion Komponenten

		#region Konstruktor

		public OsmBackgroundProviderNC()
		{
			try
			{
				// If the service cannot be created, the error is shown to the user rather than
				// thrown, and the field stays null.
				m_osmBackgroundProviderService = new OsmBackgroundProviderService();
			}
			catch (Exception ex)
			{
				FormUtilities.Alert(null, ex);
			}
		}

		#endregion Konstruktor


		#region IGpsBackgroundProvider

		void IGpsBackgroundProvider.GpsStopServer()
		{
			m_osmBackgroundProviderService.StopServer();
		}

		Image IGpsBackgroundProvider.GpsGetBitmapExact(String xmlDocument, int hwnd, int canvasWidth, int canvasHeight, double utmNorth, double utmWest, double utmSouth, double utmEast)
		{
			// The synchronous call never renders; images come only from the async and printer
			// calls.
			return null;
		}

		String IGpsBackgroundProvider.GpsInitialize(int hwnd)
		{
			// The message box is owned by the host window passed as hwnd.
			MessageBox.Show(new TemporaryOwner(hwnd), "Keine Initialisierung erforderlich.");
			return XmlDocuments.MakeResponse();
		}

		#endregion IGpsBackgroundProvider



		#region IGpsBackgroundProviderAdditionalData

		/// <summary>
		/// Nimmt kartenartenspezifische XmlDaten entgegen.
		/// </summary>
		void IGpsBackgroundProviderAdditionalData.GpsSetAdditionalData(string xmlDocumentString)
		{
		}

		/// <summary>
		/// Übermittelt den aktuell im Hauptprogramm verwendeten Namen für das UTM-Koordinatensystem.
		/// </summary>
		void IGpsBackgroundProviderAdditionalData.GpsSetCoordinateSystemName(string crsName)
		{
			// The name is kept even if the service does not accept it; only acceptance is logged.
			m_crsName = crsName;
			if (m_osmBackgroundProviderService.GpsSetCoordinateSystemName(crsName))
			{
				log.Info("Koordinatensystemname wurde gesetzt zu: " + crsName);
			}
		}
		private string m_crsName = "UTM";

		/// <summary>
		/// Übermittelt dem KarteContainer seinen eigenen Namen als Objekt-Referenz und den Namen der callback-Methode, die er aufrufen kann, wenn Karteneinstellungsdaten geändeert wurden, die in den Umprojektierungen nicht standardmäßig mitgeführt werden.
		/// Diese Methode wird aktuell im Hauptprogramm auch nach jedem ..SetAdditionalData aufgerufen, deshalb ggff. in den Aufrufen das Flag gpsPendingChanges prüfen.
		/// </summary>
		void IGpsBackgroundProviderAdditionalData.GpsSetNotificationCallback(object theCaller, string notificationCallbackName)
		{
		}

		/// <summary>
		/// Übermittelt den aktuell im Hauptprogramm verwendeten Namen für den Regitry-Pfad.
		/// </summary>
		void IGpsBackgroundProviderAdditionalData.GpsSetRegistryName(string registryName)
		{
			// Each call replaces the registry entry with one for the new name.
			m_regApplEntry = new RegistryEntry(registryName);
		}
		private RegistryEntry m_regApplEntry = null;

		/// <summary>
		/// Signalisiert, dass ein von einer Umprojektierung nicht automatisch ausgewerteter Parameter des Providers geändert wurde und geschrieben werden müsste.
		/// </summary>
		bool IGpsBackgroundProviderAdditionalData.GpsPendingChanges
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Signalisiert, dass ein von einer Umprojektierung nicht automatisch ausgewerteter Parameter des Providers geändert wurde und nicht automatisch geschrieben werden soll.
		/// Der Aufruf wird ausgeführt vor der Umprojektierung des IGpsBackgroundProvider-Objekts mit gpsSetAllAdditionalData.
		/// </summary>
		void IGpsBackgroundProviderAdditionalData.GpsIgnoreChanges()
		{
		}

		string IGpsBackgroundProviderAdditionalData.GpsInitialXmlData
		{
			get
			{
				return m_osmBackgroundProviderService.InitialXmlData;
			}
			set
			{
				m_osmBackgroundProviderService.InitialXmlData = value;
			}
		}






		public bool GpsPendingAutoSave
		{
			get
			{
				return false;
			}
		}

		public void GpsIgnoreAutoSave()
		{
		}
		#endregion IGpsBackgroundProviderAdditionalData


		#region IGpsBackgroundProviderAsync

		/// <summary>
		/// Without a zone argument the request is forwarded with a null zone.
		/// </summary>
		void IGpsBackgroundProviderAsync.GpsGetBitmapExactAsync(String xmlDocument, object userdata, int hwnd, int canvasWidth, int canvasHeight, double utmNorth, double utmWest, double utmSouth, double utmEast)
		{
			((IGpsBackgroundProviderAsync)this).GpsGetBitmapExactAsyncZ(xmlDocument, userdata, hwnd, canvasWidth, canvasHeight, null, utmNorth, utmWest, utmSouth, utmEast);
		}
		/// <summary>
		/// The cast unboxes utmZone, so it must be null or a boxed int; any other boxed type throws
		/// InvalidCastException, which the catch below hands to the error callback.
		/// </summary>
		void IGpsBackgroundProviderAsync.GpsGetBitmapExactAsyncZ(String xmlDocument, object userdata, int hwnd, int canvasWidth, int canvasHeight, object utmZone, double utmNorth, double utmWest, double utmSouth, double utmEast)
		{
			try
			{
				// Userdata lives on the shared service and is set before each request, so the map
				// call that follows runs with this caller's userdata.
				m_osmBackgroundProviderService.Userdata = userdata;
				m_osmBackgroundProviderService.osmBackgroundProviderGetMapCall(xmlDocument, hwnd, canvasWidth, canvasHeight, (int?)utmZone, utmNorth, utmWest, utmSouth, utmEast);
			}
			catch (Exception ex)
			{
				// Nothing is returned to the host on the async path, so the error goes to its error
				// callback.
				m_osmBackgroundProviderService.InvokeErrorCallback("GpsGetBitmapExactAsync: " + ex.Message);
			}
		}
		public void GpsSetImageCallback(object theCaller, String gpsImageCallbackName)
		{
			m_osmBackgroundProviderService.GpsSetImageCallbackName(theCaller, gpsImageCallbackName);
		}
		#endregion IGpsBackgroundProviderAsync


		#region IGpsBackgroundProviderPrintAware

		void IGpsBackgroundProviderPrintAware.GpsSetErrorCallback(object theCaller, String errorCallbackName)
		{
			m_osmBackgroundProviderService.GpsSetErrorCallbackName(theCaller, errorCallbackName);
		}

		ReturnCode IGpsBackgroundProviderPrintAware.GpsGetPrinterBitmap(String xmlDocument, object userdata, int hwnd, int canvasWidth, int canvasHeight, int utmZone, double utmNorth, double utmWest, double utmSouth, double utmEast)
		{
			try
			{
				// Same ordering as the async path: userdata is stored before the map call.
				m_osmBackgroundProviderService.Userdata = userdata;
				return m_osmBackgroundProviderService.osmBackgroundProviderGetMapCall(xmlDocument, hwnd, canvasWidth, canvasHeight, utmZone, utmNorth, utmWest, utmSouth, utmEast);
			}
			catch (Exception ex)
			{
				log.Error(MethodInfo.GetCurrentMethod().Name, ex);
				// On the print path an exception becomes an error ReturnCode carrying its message
				// instead of propagating to the host.
				return ReturnCode.Error(ex.Message);
			}
		}
		#endregion IGpsBackgroundProviderPrintAware


		#region IGpsProgramInformation

		/// <summary>
		/// Übergibt eine XmlDokument mit allgemeinen Informationen des Programms.
		/// </summary>
		String IGpsProgramInformation.GpsXmlData
		{
			get
			{
				try
				{
					var sb = new StringBuilder(500);
					var xmlString = new XmlStringWriter("ISO-8859-1");

					sb.Append(xmlString.InitialString);
					sb.Append(xmlString.OpenTag("GpsBackgroundProvider", "nickname", "OSM"));
					sb.Append(xmlString.InlineTag("Name", "OsmBackgroundProviderNC"));
					// This value must match the Guid attribute on the class; only the letter case
					// of "493f" differs there.
					sb.Append(xmlString.InlineTag("Guid", "F12F60B4-43B1-493F-996D-DF25AD691F35"));
					sb.Append(xmlString.InlineTag("Description", "Von Mapnik aus einer lokalen Datenbank gezeichnete Karte."));
					sb.Append(xmlString.OpenTag("Copyright"));
					var copyRightLines = new string[] {
						"Local PostgreSQL Server",
						"OpenStreetMap Data License: CCA-ShareAlike 2.0",
						"Level: NASA SRTM 3\" Grid, PD License"
					};
					foreach (var line in copyRightLines)
						sb.Append(xmlString.InlineTag("line", line));
					sb.Append(xmlString.CloseTag());
					sb.Append(xmlString.OpenTag("ToolTipText"));
					sb.Append(xmlString.InlineTag("line", "Angaben zum Hintergrundbild:"));
					sb.Append(xmlString.InlineTag("line", "Typ: OSM."));
					sb.Append(xmlString.InlineTag("line", "Lokale Datenbank."));
					sb.Append(xmlString.CloseTag());
					sb.Append(xmlString.CloseTag());
					return sb.ToString();
				}
				catch
				{
					// Any failure while building the XML yields null rather than a partial
					// document.
					return null;
				}
			}
			// Assigned values are ignored; the XML is always built by the getter.
			set
			{
			}
		}
		#endregion IGpsProgramInformation

		public const String ImplementedCategoriesGuid = "{8422AF4F-C66A-43e0-A7E1-1D50F631661A}";
	}
}
