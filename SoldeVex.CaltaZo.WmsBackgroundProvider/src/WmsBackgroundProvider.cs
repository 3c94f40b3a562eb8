using System;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Windows.Forms;
using SoldeVex.CaltaZo.GpsBackground;
using SoldeVex.Utilities;
using System.IO;
using System.Reflection;
using SoldeVex.Windows.Utilities;

namespace SoldeVex.CaltaZo.WmsBackgroundProvider
{
    /// <summary>
    /// COM-visible map background provider. The GUID is its CLSID, so changing it breaks existing
    /// registrations.
    /// </summary>
    [ComVisibleAttribute(true),
    GuidAttribute("7A916064-2DE4-49c9-90FF-89F2E81A4356")]
    public class WmsBackgroundProvider : IGpsBackgroundProvider, IGpsBackgroundProviderAsync, IGpsBackgroundProviderPrintAware
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public static readonly string ImplementedCategoriesGuid = "{353899B1-448D-4d3b-876D-5F6BBF59BBB6}";

        // COM Registration Methods -- required to properly register for use in GPAlanyze
        [ComRegisterFunction()]
        private static void RegisterFunction(Type t)
        {
            // Adds the category GUID under this class's Implemented Categories key so the host can
            // find the provider. Nothing is done if that key is missing.
            string key = @"CLSID\{" + t.GUID.ToString() + @"}\Implemented Categories";
            using (Microsoft.Win32.RegistryKey rk = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(key, true))
                if (rk != null)
                    rk.CreateSubKey(ImplementedCategoriesGuid).Close();
        }

        [ComUnregisterFunction()]
        private static void UnregisterFunction(Type t)
        {
            string key = @"CLSID\{" + t.GUID.ToString() + @"}\Implemented Categories";
            // false suppresses the exception when the category subkey is already absent.
            using (Microsoft.Win32.RegistryKey rk = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(key, true))
                if (rk != null)
                    rk.DeleteSubKey(ImplementedCategoriesGuid, false);
        }

        private WmsBackgroundProviderServices m_wmsBackgroundProviderServices;

        /// <summary>
        /// A failure here is only shown to the user, leaving the field null. Every later method
        /// that uses the shared services object then throws a NullReferenceException.
        /// </summary>
        public WmsBackgroundProvider()
        {
            try
            {
                m_wmsBackgroundProviderServices = new WmsBackgroundProviderServices();
            }
            catch(Exception e)
            {
                FormUtilities.Alert(null, e);
            }
        }

        #region IGpsBackgroundProvider Members

        /// <summary>
        /// Deliberately does nothing, so the shared services instance stays alive.
        /// </summary>
        public void GpsStopServer()
        {
            // Pseudo-stop. Wir möchten unseren WmsBackgroundProviderServices nach möglichkeit nicht einfach anhalten, da alle anderen
            // BackgroundProvider ebenso in der Fehler-Logik des WmsBackgroundProviderServices stecken.
        }

        /// <summary>
        /// Methode zum Abfragen von gewünschten Kartenbildern. Dieser Aufruf MUSS synchron erfolgen. 
        /// Bekommt also das anfordernde Programm keine Antwort, so darf die COM-Methode nicht zurückkehren.
        /// </summary>
        /// <param name="xmlDocument">Ein XmlDokument, das vom GPS Server per GpsLoad() geladen wurde.
        ///                           Es enthält gemäß iGeoNav-Schnittstelle alle relevanten Daten für diesen Provider. In der Regel
        ///                           wird dies eine abgeänderte Form der Capabilities sein, die den Bereich begrenzt und die
        ///                           Bildgröße angibt.
        /// </param>
        /// <param name="hwnd">anfordernde Form, deren Handle angegeben wird. Wird für die doEvents() benötigt
        /// </param>
        /// <returns>
        /// Format und Inhalt gemäß WmsBackgroundProvider-Spezifikation
        /// </returns>
        public virtual Image GpsGetBitmapExact(string xmlDocument, int hwnd, int canvasWidth, int canvasHeight, double utmNorth, double utmWest, double utmSouth, double utmEast)
        {
            // Uses its own services instance, not the shared one, so callbacks set on the shared
            // instance do not apply here.
            try
            {
                WmsBackgroundProviderServices services = new WmsBackgroundProviderServices();
                services.WmsBackgroundProviderGetMapCall(xmlDocument, hwnd, canvasWidth, canvasHeight, utmNorth, utmWest, utmSouth, utmEast);
            }
            catch (System.IO.IOException ioe)
            {
                MessageBox.Show(ioe.Message);
            }
            catch (Exception e)
            {
                log.Error(MethodBase.GetCurrentMethod().Name, e);
            }
            // Always returns null, whether the call succeeds or fails. Any image must reach the
            // caller some other way.
            return null;
        }

        /// <summary>
        /// Die von GPS-Server emfohlene Initialisierungs-Routine
        /// </summary>
        /// <param name="hwnd">anfordernde Form, deren Handle angegeben wird. Wird für die doEvents() benötigt
        /// </param>
        /// <returns>XML-Dokument gemäß noch zu definierender Schnittstelle.</returns>
        public virtual string GpsInitialize(int hwnd)
        {
            string result;
            try
            {
                // The choice goes to the services object that the images are requested from.
                result = m_wmsBackgroundProviderServices.WmsBackgroundProviderGpsInitializeCall(hwnd);
            }
            catch (Exception e)
            {
                log.Error(MethodBase.GetCurrentMethod().Name, e);
                return null;
            }
            return result;
        }

        #endregion

        #region IGpsBackgroundProviderAsync Members

        /// <summary>
        /// The zone argument is dropped, and the call is forwarded to the zone-less overload.
        /// </summary>
        void IGpsBackgroundProviderAsync.GpsGetBitmapExactAsyncZ(string xmlDocument, object userdata, int hwnd, int canvasWidth, int canvasHeight, object zone, double utmNorth, double utmWest, double utmSouth, double utmEast)
        {
            ((IGpsBackgroundProviderAsync)this).GpsGetBitmapExactAsync(xmlDocument, userdata, hwnd, canvasWidth, canvasHeight, utmNorth, utmWest, utmSouth, utmEast);
        }

        void IGpsBackgroundProviderAsync.GpsGetBitmapExactAsync(string xmlDocument, object userdata, int hwnd, int canvasWidth, int canvasHeight, double utmNorth, double utmWest, double utmSouth, double utmEast)
        {
            try
            {
                // Userdata must be set before the call so that callbacks from this request carry
                // it. Concurrent requests overwrite each other's userdata on the shared instance.
                m_wmsBackgroundProviderServices.Userdata = userdata; // die neue Userdata setzen
                ReturnCode rc = m_wmsBackgroundProviderServices.WmsBackgroundProviderGetMapCall(xmlDocument, hwnd, canvasWidth, canvasHeight, utmNorth, utmWest, utmSouth, utmEast);
                // A non-OK result and an exception both go to the error callback. Neither is
                // thrown back to the COM caller.
                if (rc.Code != ReturnCode.retCodes.OK)
                    m_wmsBackgroundProviderServices.InvokeErrorCallback(rc.Messages);
            }
            catch (Exception e)
            {
                log.Error(MethodBase.GetCurrentMethod().Name, e);
                m_wmsBackgroundProviderServices.InvokeErrorCallback(e.Message);
            }
        }

        public void GpsSetImageCallback(object theCaller, string gpsImageCallbackName)
        {
            m_wmsBackgroundProviderServices.GpsSetImageCallbackName(theCaller, gpsImageCallbackName);
        }

        #endregion

        #region IGpsBackgroundProviderPrintAware Members

        /// <summary>
        /// utmZone is not passed on. Unlike the async path, errors come back as a ReturnCode
        /// instead of a callback.
        /// </summary>
        public ReturnCode GpsGetPrinterBitmap(string xmlDocument, object userdata, int hwnd, int canvasWidth, int canvasHeight, int utmZone, double utmNorth, double utmWest, double utmSouth, double utmEast)
        {
            try
            {
                m_wmsBackgroundProviderServices.Userdata = userdata; // die neue Userdata setzen
                return m_wmsBackgroundProviderServices.WmsBackgroundProviderGetMapCall(xmlDocument, hwnd, canvasWidth, canvasHeight, utmNorth, utmWest, utmSouth, utmEast);
            }
            catch (Exception e)
            {
                log.Error(MethodBase.GetCurrentMethod().Name, e);
                return ReturnCode.Error(e.Message);
            }
        }

        #endregion

        /// <summary>
        /// The name is stored on the shared services instance and is used by the async and print
        /// paths only.
        /// </summary>
        public void GpsSetErrorCallback(object theCaller, string gpsErrorCallbackName)
        {
            m_wmsBackgroundProviderServices.GpsSetErrorCallbackName(theCaller, gpsErrorCallbackName);
        }
    }
}
