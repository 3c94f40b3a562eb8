using System;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using SoldeVex.Mathematics;
using SoldeVex.CaltaZo;

namespace AddressSearchClient {
    /// <summary>
    /// Dies ist die Klasse für das Adresssuche-Plugin
    /// </summary>
    public class CaltaZoAddressSearchClient : IGpsElementClient ,IGpsElementClient2 {

        /// <summary>
        /// Konstanten:
        /// </summary>
        private const string cs_clientID = "e5ef57a2-a070-4e90-946f-0dd38ece2947";
        /// <summary>
        /// Membervariablen
        /// </summary>
        private IGpsElementServer m_gpsElementServer;
        /// <summary>
        /// Konstruktor
        /// </summary>
        public CaltaZoAddressSearchClient() {
        }

        #region Private helper methods
        /// <summary>
        /// Die Behandlung einer Menü-Auswahl
        /// </summary>
        /// <param name="sender">Der aufrufende oder auslösende Menü-Eintrag</param>
        /// <param name="e">EventArgs</param>
        private void OnMenuItemClicked(object sender, EventArgs e) {
            // Handles both classic MenuItem and ToolStripMenuItem senders, since GetMenu and
            // GetToolStripMenu attach this same handler. Any other sender type throws
            // InvalidCastException.
            string itemName = (sender is MenuItem ? ((MenuItem)sender).Name : ((ToolStripMenuItem)sender).Name);
            switch (itemName) {
            // Matches the Name property set in both menu builders, not the displayed text
            // "&Adresssuche". Renaming one side without the other makes the click do nothing.
            case "Adresssuche":
                // A new non-modal gazetteer dialog is shown on every click, owned by the server
                // when it is a window. If the server is not an IWin32Window, the owner is null.
                new GpsDlgGazetteer(m_gpsElementServer).Show(m_gpsElementServer as IWin32Window);
                break;
            }
        }
        /// <summary>
        /// Wird beim Öffnen des Menüs aufgerufen.
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">EventArgs</param>
        private void OnMenuPopup(object sender, EventArgs e) {
        }
        #endregion

        #region IGpsElementClient2 - Methoden
        /// <summary>
        /// Liefert einen Menü-Eintrag zurück.
        /// </summary>
        /// <param name="fAddToMainMenu">Meldet, ob die Menü-Einträge in den Hauptmenü
        /// aufgenommen werden sollen.</param>
        /// <returns>Der eigene Menüeintag</returns>
        ToolStripMenuItem IGpsElementClient2.GetToolStripMenu(ref bool fAddToMainMenu) {
            EventHandler eventHandler = new EventHandler(OnMenuItemClicked);
            ToolStripMenuItem menuItem = new ToolStripMenuItem("&Adresssuche", null, eventHandler);
            menuItem.Name = "Adresssuche";
            // Setting this to false asks the host not to place the entry in its main menu.
            fAddToMainMenu = false;
            return menuItem;
        }
        #endregion

        #region IGpsElementClient - Methoden
        /// <summary>
        /// Initialisierung des Plugins.
        /// </summary>
        /// <param name="gpsElementServer">Die Hauptklasse der Anwendung</param>
        /// <returns>true bei erfolgreicher Initialisierung</returns>
        bool IGpsElementClient.Inititialize(IGpsElementServer gpsElementServer) {
            // Must run before any menu click, because the click handler passes this field to the
            // dialog.
            m_gpsElementServer = gpsElementServer;
            return true;
        }
        /// <summary>
        /// Liefert einen Menü-Eintrag zurück.
        /// </summary>
        /// <param name="fAddToMainMenu">Meldet, ob die Menü-Einträge in den Hauptmenü
        /// aufgenommen werden sollen.</param>
        /// <returns>Der eigene Menüeintag</returns>
        MenuItem IGpsElementClient.GetMenu(ref bool fAddToMainMenu) {
            EventHandler eventHandler = new EventHandler(OnMenuItemClicked);
            MenuItem menuItem = new MenuItem("&Adresssuche", eventHandler);
            menuItem.Name = "Adresssuche";
            fAddToMainMenu = false;
            return menuItem;
        }
        /// <summary>
        /// Jedes Module muß selber für das Zeichnen der
        /// Elemente sorgen, für die sie zuständig sind.
        /// </summary>
        /// <param name="gpsPaintManager">Die Klasse, die das Zeichnen erlaubt</param>
        /// <param name="fOnBeginPaint">Zeigt an, ob man sich am Beginn des Zeichnens befindet</param>
        void IGpsElementClient.OnPaint(GpsPaintManager gpsPaintManager, Boolean fOnBeginPaint) {
            if (fOnBeginPaint) {                
            }
        }
        /// <summary>
        /// Einlesen der eigenen Daten
        /// </summary>
        /// <param name="gpsDataEditor">Der Daten-Editor</param>
        /// <param name="clientName">der Name des Elements</param>
        /// <param name="innerXml">die zu analyiserenden XML-Daten</param>
        /// <returns>true, wenn die Daten zu diesem Element gehören</returns>
        bool IGpsElementClient.OnReadData(GpsDataEditor gpsDataEditor, string clientName, string innerXml) {
            // Data is claimed only when the host passes back the same identifier OnWriteData
            // emitted, so this constant must stay unchanged for saved data to be recognised. The
            // XML content is not read.
            if (clientName == cs_clientID) {
                return true;
            } else
                return false;
        }
        /// <summary>
        /// Schreibt die Daten des Elements in ein XML-Format zurück.
        /// </summary>
        /// <param name="gpsDataEditor">Der Daten-Editor</param>
        /// <param name="clientName">der Name des Elements</param>
        /// <returns>XML-Daten bestehend aus &lt;Testdaten&gt;&lt;/Testdaten&gt;</returns>
        string IGpsElementClient.OnWriteData(GpsDataEditor gpsDataEditor, out string clientName) {
            // The identifier written here is what OnReadData later compares against. Both methods
            // rely on the same constant.
            clientName = cs_clientID;
            // Only a fixed test value is stored, so loading restores no state.
            return "<Testdaten>Testdaten</Testdaten>";
        }
        #endregion        
    }
}
