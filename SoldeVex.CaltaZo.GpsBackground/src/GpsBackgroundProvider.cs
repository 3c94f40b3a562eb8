/*
 * Serves background images as a COM component, ignoring the map coordinates it is given. Each
 * GpsGetBitmapExact call takes the next photo in a fixed rotation from JPEGs embedded in the
 * assembly and stretches it to the canvas size. The COM registration hooks add or remove a
 * category subkey under the class's CLSID key. GpsInitialize shows a fixed message and returns a
 * response document, and GpsStopServer does nothing.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Reflection;

using SoldeVex.Windows.Utilities;

namespace SoldeVex.CaltaZo.GpsBackground {
    [Guid("E5BA0208-4452-3664-99A6-503C846CA794")]
    [ComVisible(true)]
    public class GpsBackgroundProvider : System.EnterpriseServices.ServicedComponent, IGpsBackgroundProvider {

        private static string[] background = { "Matterhorn.jpg", "ViaducDeMillauP2.jpg", "ArmentarolaAbfahrt.jpg",
            "GranitRoseKopf.jpg", "LueneburgerHeide.jpg" };
        /// <summary>
        /// Static, so all instances share one rotation. It is post-incremented on every call, and
        /// the modulo keeps the lookup in range: calls 1 to 6 use entries 0, 1, 2, 3, 4 and then 0
        /// again.
        /// </summary>
        private static int index = 0;

        public static readonly string ImplementedCategoriesGuid = "{353899B1-448D-4d3b-876D-5F6BBF59BBB6}";

        public GpsBackgroundProvider() {
        }

        [ComRegisterFunction]
        private static void RegisterFunction(Type t) {
            // Guid.ToString() yields no braces, so they are added here to match the CLSID key
            // name.
            string myKeyName = "CLSID\\{" + t.GUID.ToString() + "}\\Implemented Categories";
            Microsoft.Win32.RegistryKey myKey = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(myKeyName, true);
            // If the key does not exist, registration silently adds nothing.
            if (myKey != null) {
                myKey.CreateSubKey(GpsBackgroundProvider.ImplementedCategoriesGuid);
            }
        }

        [ComUnregisterFunction]
        private static void UnregisterFunction(Type t) {
            string myKeyName = "CLSID\\{" + t.GUID.ToString() + "}\\Implemented Categories";
            Microsoft.Win32.RegistryKey myKey = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(myKeyName, true);
            if (myKey != null) {
                // Passing false means an absent subkey raises no exception.
                myKey.DeleteSubKey(GpsBackgroundProvider.ImplementedCategoriesGuid, false);
            }
        }

        public virtual void GpsStopServer() {
        }

        public virtual Image GpsGetBitmapExact(string xmlDocument, int hwnd,
            int canvasWidth, int canvasHeight, double utmNorth, double utmWest, double utmSouth, double utmEast) {
            Assembly myAssembly = Assembly.GetExecutingAssembly();
            // The manifest resource name is built from the namespace plus ".Data." plus the file
            // name.
            System.IO.Stream drawingStream = myAssembly.GetManifestResourceStream(this.GetType().Namespace + ".Data." + background[index++ % background.Length]);
            Image bitmap = Image.FromStream(drawingStream);
            if (bitmap != null) {
                // Scales the image to exactly the canvas size, so the aspect ratio of the photo is
                // not preserved. The loaded image and its stream are no longer needed then.
                Image loaded = bitmap;
                bitmap = new Bitmap(loaded, new Size(canvasWidth, canvasHeight));
                loaded.Dispose();
            }
            drawingStream.Dispose();
            return bitmap;
        }

        public virtual string GpsInitialize(int hwnd) {
            MessageBox.Show(new TemporaryOwner(hwnd), "Keine Initialisierung erforderlich.");
            return SoldeVex.Utilities.XmlDocuments.MakeResponse();
        }
    }
}
