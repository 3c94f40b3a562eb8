/*
 * Exposes a map background provider to a COM host through the GPS background provider interfaces,
 * and hands every request on to one OsmBackgroundProviderService created in the constructor. The
 * host registers image and error callbacks by caller object and method name, then issues
 * asynchronous requests whose failures are reported through the error callback rather than a
 * return value. Each request first stores its userdata on the shared service and then asks it for
 * the map. The print path makes the same service call but returns its ReturnCode directly.
 * Registration adds or removes the provider's category key under its CLSID.
 */
using SoldeVex.CaltaZo.GpsBackground;
using SoldeVex.Utilities;
using SoldeVex.Windows.Utilities;
using log4net;
using Microsoft.Win32;
using System;
using System.Drawing;
using System.EnterpriseServices;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace SoldeVex.CaltaZo.OsmBackground
{
    [Guid("73EA2E8F-E3A6-4C9E-99B1-6A93D8DB51FB")]
    [ComVisible(true)]
    public class OsmBackgroundProvider : ServicedComponent, IGpsBackgroundProvider, IGpsBackgroundProviderAsync,
        IGpsBackgroundProviderPrintAware
    {
        #region privates

        /// <summary>
        /// A single static logger named after this class, used only by the print path.
        /// </summary>
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #endregion


        #region publics
        /// <summary>
        /// Written as a subkey under this class's Implemented Categories key at registration, so
        /// the host can identify the class as a background provider.
        /// </summary>
        public static readonly string ImplementedCategoriesGuid = "{353899B1-448D-4d3b-876D-5F6BBF59BBB6}";

        #endregion


        #region Function implementations

        /// <summary>
        /// The synchronous exact request always returns null; images come only from the
        /// asynchronous and print paths.
        /// </summary>
        public virtual Image GpsGetBitmapExact(String xmlDocument, int hwnd, int canvasWidth, int canvasHeight, double utmNorth,
            double utmWest, double utmSouth, double utmEast)
        {
          return null;
        }

        private OsmBackgroundProviderService m_osmBackgroundProviderService;

        /// <summary>
        /// If creating the service fails, the user is alerted and the field stays null, but the
        /// object is still constructed.
        /// </summary>
        public OsmBackgroundProvider()
        {
            try
            {
                m_osmBackgroundProviderService = new OsmBackgroundProviderService();

            }
            catch (Exception ex)
            {
                FormUtilities.Alert(null, ex);
            }
        }

        /// <summary>
        ///     COM Function for registering the Background Provider to
        ///     the Implemented Categories Key (the provider should
        ///     identify itself as a background provider).
        /// </summary>
        /// 
        [ComRegisterFunction]
        static void RegisterFunction(Type t)
        {
            // Guid.ToString gives the hyphenated form without braces, so they are added here,
            // giving for example CLSID\{73ea2e8f-e3a6-4c9e-99b1-6a93d8db51fb}\Implemented
            // Categories.
            string keyPath = @"CLSID\{" + t.GUID.ToString() + @"}\" + "Implemented Categories";
            // OpenSubKey returns null when the key does not exist, and then nothing is written.
            using (RegistryKey regKey = Registry.ClassesRoot.OpenSubKey(keyPath, true))
                if (regKey != null)
                    regKey.CreateSubKey(ImplementedCategoriesGuid).Close();
        }

        /// <summary>
        ///     COM Function for unregistering the Background Provider from
        ///     the Implemented Categories Key.
        /// </summary>
        [ComUnregisterFunction]
        static void UnregisterFunction(Type t)
        {
            string keyPath = @"CLSID\{" + t.GUID.ToString() + @"}\" + "Implemented Categories";
            // Passing false to DeleteSubKey means an already missing category key does not throw.
            using (RegistryKey regKey = Registry.ClassesRoot.OpenSubKey(keyPath, true))
                if (regKey != null)
                    regKey.DeleteSubKey(ImplementedCategoriesGuid, false);
        }

        /// <summary>
        ///     Stop the server
        /// </summary>
        public virtual void GpsStopServer()
        {
            m_osmBackgroundProviderService.StopServer();
        }

        /// <summary>
        /// No setup is done; the message box is owned by the host window handle, and a standard
        /// response document is returned.
        /// </summary>
        public virtual String GpsInitialize(int hwnd)
        {
            MessageBox.Show(new TemporaryOwner(hwnd), "Keine Initialisierung erforderlich.");
            return XmlDocuments.MakeResponse();
        }


        /// <summary>
        /// Same as the zone-aware overload with no UTM zone given.
        /// </summary>
        public void GpsGetBitmapExactAsync(String xmlDocument, Object userdata, int hwnd, int canvasWidth,
            int canvasHeight, double utmNorth, double utmWest, double utmSouth, double utmEast)
        {
            GpsGetBitmapExactAsyncZ(xmlDocument, userdata, hwnd, canvasWidth, canvasHeight, null, utmNorth, utmWest, utmSouth, utmEast);
        }


        public void GpsGetBitmapExactAsyncZ(String xmlDocument, Object userdata, int hwnd, int canvasWidth,
            int canvasHeight, Object utmZone, double utmNorth, double utmWest, double utmSouth, double utmEast)
        {
            try
            {

                // Userdata lives on the shared service, so it holds the value from the most recent
                // request.
                m_osmBackgroundProviderService.Userdata = userdata;
                // The boxed zone is cast to a nullable int, so only null or a boxed int is
                // accepted; any other type throws and goes to the error callback.
                m_osmBackgroundProviderService.osmBackgroundProviderGetMapCall(xmlDocument, hwnd, canvasWidth,
                        canvasHeight, (int?)utmZone, utmNorth, utmWest, utmSouth, utmEast);
            }
            catch (Exception ex)
            {
                // The caller gets no return value, so the error goes to its error callback.
                m_osmBackgroundProviderService.InvokeErrorCallback("GpsGetBitmapExactAsync: " + ex.Message);
            }

        }

        /// <summary>
        /// The callback is identified by the caller object and a method name, not by a delegate.
        /// </summary>
        public void GpsSetImageCallback(object theCaller, String gpsImageCallbackName)
        {
            m_osmBackgroundProviderService.GpsSetImageCallbackName(theCaller, gpsImageCallbackName);
        }

        public void GpsSetErrorCallback(object theCaller, String errorCallbackName)
        {
            m_osmBackgroundProviderService.GpsSetErrorCallbackName(theCaller, errorCallbackName);
        }

        /// <summary>
        /// Unlike the asynchronous path, the zone is a plain int and the outcome is returned to the
        /// caller.
        /// </summary>
        public ReturnCode GpsGetPrinterBitmap(string xmlDocument,
            object userdata,
            int hwnd,
            int canvasWidth,
            int canvasHeight,
            int utmZone,
            double utmNorth, double utmWest, double utmSouth, double utmEast)
        {
            try
            {
                m_osmBackgroundProviderService.Userdata = userdata;
                return m_osmBackgroundProviderService.osmBackgroundProviderGetMapCall(xmlDocument, hwnd,
                    canvasWidth,
                    canvasHeight, utmZone, utmNorth, utmWest, utmSouth, utmEast);
            }
            catch (Exception ex)
            {
                // Failures are logged under this method's name and returned as an error code
                // instead of going to the error callback.
                log.Error(System.Reflection.MethodBase.GetCurrentMethod().Name, ex);
                return ReturnCode.Error(ex.Message);
            }
        }

        #endregion

    }
}
