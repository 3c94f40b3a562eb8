/*
 * Wraps one background provider object created from a GUID and forwards each operation to it by
 * reflection, looking up the named interface and member on the provider's runtime type.
 * GetBackgroundProvider has to run first; until it yields a provider, getters return null or false
 * and other calls do nothing. Callback registration hands the provider this manager plus a method
 * name. Image results come back through GpsInternalImageCallback and are passed on through
 * OnInternalImageCallback, while errors and notifications are only logged.
 */
using System.Drawing;
using SoldeVex.CaltaZo.GpsBackground;
using SoldeVex.Mathematics;
using SoldeVex.Utilities;

namespace SoldeVex.OsmBackgroundPlus {
    /// <summary>
    /// obpm tells subscribers which manager raised the image, since several managers can exist.
    /// </summary>
    public delegate void ObpmImageCallbackHandler(OsmBackgroundProviderManager obpm, Image image, object userdata, string xmlDocument);

    /// <summary>
    /// Holds one background provider, created by the GUID it is registered under, and calls it
    /// late-bound through its interfaces found by name. Before a provider exists every call does
    /// nothing.
    /// </summary>
    public class OsmBackgroundProviderManager {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private object m_provider = null;
        private string m_name = null;
        private string m_guid = null;
        private string m_xml = null;

        /// <summary>
        /// Raised only from GpsInternalImageCallback; with no subscriber an arriving image is
        /// dropped.
        /// </summary>
        public event ObpmImageCallbackHandler OnInternalImageCallback;

        /// <summary>
        /// Creates the provider registered under guid (there is no COM: AppHelper finds the class)
        /// and keeps name, guid and the provider's initial XML.
        /// </summary>
        public void GetBackgroundProvider(string name, string guid, string xml) {
            m_name = name;
            m_guid = guid;
            m_xml = xml;
            // A null result leaves m_provider null, so every later Call stops at its null check;
            // calling this again replaces the provider and the stored fields.
            m_provider = new AppHelper().StartApplication(guid);
            if (m_provider == null)
                log.Error("Kein Hintergrund-Provider für " + name + " {" + guid + "}");
        }

        public string GpsGuid {
            // Empty string, not null, before GetBackgroundProvider has run.
            get { return m_guid ?? ""; }
        }

        /// <summary>
        /// Calls member of the provider's interface interfaceName; a property is read with no
        /// argument and set with one. Null where there is no provider or no such interface.
        /// </summary>
        private object Call(string interfaceName, string member, params object[] args) {
            // GetInterface matches the interface by name on the provider's class; a provider
            // lacking that interface makes Call return null, which callers turn into null or
            // false.
            System.Type type = m_provider == null ? null : m_provider.GetType().GetInterface(interfaceName);
            if (type == null)
                return null;
            // A property has no method of its own name, so its accessor is chosen instead:
            // GpsInitialXmlData read with no arguments takes the getter, set with one value takes
            // the setter.
            System.Reflection.MethodInfo method = type.GetMethod(member);
            if (method == null)
                method = args.Length == 0 ? type.GetProperty(member).GetGetMethod() : type.GetProperty(member).GetSetMethod();
            // The class's own method is called: Mono cannot invoke an interface method on a
            // serviced component's proxy.
            System.Reflection.InterfaceMapping map = m_provider.GetType().GetInterfaceMap(type);
            // InterfaceMethods and TargetMethods are parallel arrays, so the index of the
            // interface method picks the class's implementing method; value-type arguments arrive
            // boxed, and arguments must follow the interface's parameter order.
            return map.TargetMethods[System.Array.IndexOf(map.InterfaceMethods, method)].Invoke(m_provider, args);
        }

        public string GpsInitialXmlData {
            // A non-string result, or none at all, reads as null.
            get { return Call("IGpsBackgroundProviderAdditionalData", "GpsInitialXmlData") as string; }
            set { Call("IGpsBackgroundProviderAdditionalData", "GpsInitialXmlData", value); }
        }

        public void SetInternalImageCallback(string name) {
            // Passing this lets the provider call the named method back on this manager; the name
            // should point to GpsInternalImageCallback or a method with the same parameters.
            Call("IGpsBackgroundProviderAsync", "GpsSetImageCallback", this, name);
        }

        public void SetInternalErrorCallback(string name) {
            Call("IGpsBackgroundProviderPrintAware", "GpsSetErrorCallback", this, name);
        }

        public void SetInternalNotificationCallback(string name) {
            Call("IGpsBackgroundProviderAdditionalData", "GpsSetNotificationCallback", this, name);
        }

        public void GpsInternalImageCallback(Image image, object userdata, string xmlDocument) {
            if (OnInternalImageCallback != null)
                OnInternalImageCallback(this, image, userdata, xmlDocument);
        }

        public void GpsInternalErrorCallback(object userdata, string xmlDocument, string[] messages) {
            // A null message array logs just the provider name and an empty text.
            log.Error(m_name + ": " + string.Join(System.Environment.NewLine, messages ?? new string[0]));
        }

        public void GpsInternalNotificationCallback(string xmlDocument) {
            log.Info(m_name + ": " + xmlDocument);
        }

        public void GpsSetCoordinateSystemName(string crsName) {
            Call("IGpsBackgroundProviderAdditionalData", "GpsSetCoordinateSystemName", crsName);
        }

        public void GpsSetRegistryName(string registryName) {
            Call("IGpsBackgroundProviderAdditionalData", "GpsSetRegistryName", registryName);
        }

        public void GpsGetBitmapExactAsync(string xmlDocument, object userdata, int hwnd, int canvasWidth, int canvasHeight, double utmNorth, double utmWest, double utmSouth, double utmEast) {
            Call("IGpsBackgroundProviderAsync", "GpsGetBitmapExactAsync", xmlDocument, userdata, hwnd, canvasWidth, canvasHeight, utmNorth, utmWest, utmSouth, utmEast);
        }

        public void GpsGetBitmapExactAsyncZ(string xmlDocument, object userdata, int hwnd, int canvasWidth, int canvasHeight, object utmZone, double utmNorth, double utmWest, double utmSouth, double utmEast) {
            // utmZone is passed on untouched, in whatever type the caller gives.
            Call("IGpsBackgroundProviderAsync", "GpsGetBitmapExactAsyncZ", xmlDocument, userdata, hwnd, canvasWidth, canvasHeight, utmZone, utmNorth, utmWest, utmSouth, utmEast);
        }

        public void GpsStopServer() {
            Call("IGpsBackgroundProvider", "GpsStopServer");
        }

        public string GpsXmlData {
            // Read-only here, although the provider's interface also has a setter.
            get { return Call("IGpsProgramInformation", "GpsXmlData") as string; }
        }

        public void GpsIgnoreChanges() {
            Call("IGpsBackgroundProviderAdditionalData", "GpsIgnoreChanges");
        }

        public bool GpsPendingChanges {
            // true.Equals is false for a null result, so a missing provider or interface reads as
            // no pending changes rather than throwing on unboxing.
            get { return true.Equals(Call("IGpsBackgroundProviderAdditionalData", "GpsPendingChanges")); }
        }

        public bool GpsPendingAutoSave {
            // Same rule as GpsPendingChanges: anything but a boxed true, including no provider,
            // gives false.
            get { return true.Equals(Call("IGpsBackgroundProviderAutoSave", "GpsPendingAutoSave")); }
        }
    }
}
