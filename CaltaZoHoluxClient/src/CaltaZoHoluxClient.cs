/*
 * Adds a "HOLUX GPSport 245" menu, in either classic MenuItem or ToolStrip form, whose single
 * "GPA" item switches a velocity profile on and off, and supplies that profile's values per
 * trackpoint. Inititialize must run before any menu event, because the handlers use the stored
 * server to save the toggle in its registry entry and to ask the data editor to refresh profiles.
 * Assigning GpsTrack works out whether that track has any velocity data and caches the answer by
 * track ID. ProvidesProfileData and the menu's enabled state both read that answer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;

using SoldeVex.CaltaZo;
using SoldeVex.Utilities;

using System.Windows.Forms;

namespace CaltaZoHoluxClient
{
  /// <summary>
  /// HOLUX Client
  /// </summary>
  public class CaltaZoHoluxClient : IGpsElementClient, IGpsElementClient2, IGpsElementProfile
  {
    #region Constants and Static Members

    #region Constants

    private const string cs_clientName = "CaltaZoHoluxClient";
    private const string cs_clientID = "45B9B704-C536-4B6E-93E4-9080AEAC7273";

    /// <summary>
    /// Registry value names are the client name followed by a backslash, so the show flag is stored
    /// as "CaltaZoHoluxClient\Show".
    /// </summary>
    private const string cs_regName = cs_clientName + @"\";
    private const string cs_regGpaShow = cs_regName + "Show";
    private const string cs_regGpaText = cs_regName + "Text";
    private const string cs_regGpaColor = cs_regName + "Color";

    #endregion Constants

    #region Static Members

    // Logger
    protected static readonly log4net.ILog log =
      log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

    #endregion Static Members

    #endregion Constants and Static Members

    #region Members

    private IGpsElementServer m_gpsElementServer = null;
    /// <summary>
    /// Stays true until a track is assigned, so before then the menu item is enabled whenever a
    /// data editor exists.
    /// </summary>
    private bool m_fIsVelocityCapable = true;

    private bool m_fShowVelocityWindow = false;
    private Color m_color = Color.Magenta;
    private string m_text = "HOLUX Geschwindigkeit";
    private GpsTrack m_gpsTrack = null;
    /// <summary>
    /// Maps a track ID to a boxed bool, so each track's trackpoints are scanned at most once per
    /// client instance.
    /// </summary>
    private Hashtable m_velocityCapableTracks = new Hashtable();

    #endregion // Members

    #region Construction and Destruction

    /// <summary>
    /// Constructor
    /// </summary>
    public CaltaZoHoluxClient()
    {
      log.InfoFormat("** {0}: Startup", cs_clientName);
    }

    #endregion // Construction and Destruction

    #region IGpsElementClient2 Members

    /// <summary>
    /// Builds the same one-item menu as GetMenu with ToolStrip types. The item name "GPA" is the
    /// key both event handlers switch on, and fAddToMainMenu is left unchanged.
    /// </summary>
    ToolStripMenuItem IGpsElementClient2.GetToolStripMenu(ref bool fAddToMainMenu)
    {
      List<ToolStripMenuItem> menuItems = new List<ToolStripMenuItem>();
      {
        EventHandler handler = new EventHandler(OnMenuItemClicked);

        ToolStripMenuItem menuItem = new ToolStripMenuItem("&Geschwindigkeitsprofil anzeigen", null, handler);
        menuItem.Name = "GPA";
        menuItems.Add(menuItem);
      }
      ToolStripMenuItem mainMenu = new ToolStripMenuItem("&HOLUX GPSport 245");
      mainMenu.DropDownItems.AddRange(menuItems.ToArray());
      // Check mark and enabled state are refreshed each time the drop-down opens, not when the
      // menu is built.
      mainMenu.DropDownOpening += new EventHandler(OnMenuPopup);

      return mainMenu;
    }

    #endregion // IGpsElementClient2 Members

    #region IGpsElementClient Members

    MenuItem IGpsElementClient.GetMenu(ref bool fAddToMainMenu)
    {
      log.InfoFormat("** {0}: {1}", cs_clientName, MethodInfo.GetCurrentMethod().Name);

      // Erzeuge Menue
      List<MenuItem> menuItems = new List<MenuItem>();
      {
        EventHandler handler = new EventHandler(OnMenuItemClicked);

        MenuItem menuItem = new MenuItem("&Geschwindigkeitsprofil anzeigen", handler);
        menuItem.Name = "GPA"; menuItems.Add(menuItem);
      }
      MenuItem mainItem = new MenuItem("&HOLUX GPSport 245", menuItems.ToArray());
      mainItem.Popup += new EventHandler(OnMenuPopup);

      return mainItem;
    }

    bool IGpsElementClient.Inititialize(IGpsElementServer gpsElementServer)
    {
      log.InfoFormat("** {0}: {1}", cs_clientName, MethodInfo.GetCurrentMethod().Name);

      m_gpsElementServer = gpsElementServer;

      // Restores the show flag that OnMenuItemClicked saves under the same registry name, passing
      // the current field value along with the name.
      m_fShowVelocityWindow = m_gpsElementServer.GpsRegistryEntry.GetValue(cs_regGpaShow, m_fShowVelocityWindow);

      return true;
    }

    void IGpsElementClient.OnPaint(GpsPaintManager gpsPaintManager, bool fOnBeginPaint)
    {
      if (!fOnBeginPaint)
      {
      }
    }

    /// <summary>
    /// Reads nothing from the document and reports false.
    /// </summary>
    bool IGpsElementClient.OnReadData(GpsDataEditor gpsDataEditor, string clientName, string innerXml)
    {
      return false;
    }

    string IGpsElementClient.OnWriteData(GpsDataEditor gpsDataEditor, out string clientName)
    {
      // Identifies this client by its ID string while returning null instead of any data.
      clientName = cs_clientID;

      return null;
    }

    #endregion // IGpsElementClient Members

    #region IGpsElementProfile Members

    bool IGpsElementProfile.ProvidesProfileData
    {
      // A profile is offered only when the user has switched it on and the last assigned track
      // holds velocity data.
      get { return m_fShowVelocityWindow && m_fIsVelocityCapable; }
    }

    int IGpsElementProfile.NumberOfDecimalDigits
    {
      get { return 1; }
    }

    string IGpsElementProfile.Text
    {
      get { return m_text; }
    }

    Color IGpsElementProfile.Color
    {
      get { return m_color; }
    }

    double IGpsElementProfile.GetProfileData(GpsTrackpoint gpsTrackpoint)
    {
      // Get velocity
      if (Str.IsValid(gpsTrackpoint.Velocity))
      {
        double dVelocity;
        // Parses with the invariant culture, so "12.5" is read the same under any locale. Text
        // that is empty or does not parse falls through and yields 0.
        if (Double.TryParse(gpsTrackpoint.Velocity, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out dVelocity))
        {
          // Scales by the track's km/h factor, or by 1 when that factor is null. For example,
          // "12.5" with a factor of 3.6 gives 45.0.
          return (double) (dVelocity * (gpsTrackpoint.Track.VelocityFaktorKmh == null ? 1 : gpsTrackpoint.Track.VelocityFaktorKmh));
        }
      }

      return 0; 
    }

    GpsTrack IGpsElementProfile.GpsTrack
    {
      set
      {
        m_gpsTrack = value;

        // Is HOLUX data available?
        object o = m_velocityCapableTracks[m_gpsTrack.ID];
        // A cached bool for this track ID is reused without walking the trackpoints again.
        if (o is bool) 
        { 
          m_fIsVelocityCapable = (bool) o;
        } else 
        {
          GpsTrackpoint gpsTrackpoint = m_gpsTrack.FirstTrackpoint; int velocityCount = 0;
          while (gpsTrackpoint != null) 
          { 
            if (Str.IsValid(gpsTrackpoint.Velocity)) velocityCount++;
            // The `as` cast ends the loop when Next is null or is not a GpsTrackpoint.
            gpsTrackpoint = gpsTrackpoint.Next as GpsTrackpoint; 
          }
          // A single trackpoint with valid velocity text is enough; for example, a count of 1 out
          // of 500 points makes the track capable.
          m_fIsVelocityCapable = (velocityCount > 0);
          m_velocityCapableTracks[m_gpsTrack.ID] = m_fIsVelocityCapable;
        }
      }
    }

    #endregion // IGpsElementProfile Members

    #region Event Handler

    /// <summary>
    /// »Show«, »Hide«, »Color« wurden aufgerufen
    /// </summary>
    private void OnMenuItemClicked(object sender, EventArgs e)
    {
      // The item name is taken from whichever menu type raised the click.
      switch ((sender is MenuItem) ? (sender as MenuItem).Name : (sender as ToolStripMenuItem).Name)
      {
        case ("GPA"): // Ein-/Ausblenden
          if (sender is MenuItem)
          {
            // Inverts the current check mark and writes it back, keeping the flag and the check
            // mark in step.
            m_fShowVelocityWindow = !(sender as MenuItem).Checked;
            (sender as MenuItem).Checked = m_fShowVelocityWindow;
          }
          else
          {
            m_fShowVelocityWindow = !(sender as ToolStripMenuItem).Checked;
            (sender as ToolStripMenuItem).Checked = m_fShowVelocityWindow;
          }

          // Saves the flag for the next Inititialize. The profile refresh is requested only while
          // a data editor exists.
          m_gpsElementServer.GpsRegistryEntry.SetValue(cs_regGpaShow, m_fShowVelocityWindow);
          if (m_gpsElementServer.IGpsDataEditor != null) m_gpsElementServer.IGpsDataEditor.GpsRefreshClientProfiles();
          break;
        default:
          // Any other item name shows a not-implemented message, with the server passed as the
          // owner window.
          MessageBox.Show(m_gpsElementServer as IWin32Window, "Dieser Menüpunkt ist noch nicht implementiert!");
          break;
      }
    }

    /// <summary>
    /// Zeige Geschwindigkeitsprofil: »Popup«
    /// </summary>
    private void OnMenuPopup(object sender, EventArgs e)
    {
      if (sender is MenuItem)
      {
        foreach (MenuItem menuItem in (sender as MenuItem).MenuItems)
          switch (menuItem.Name)
          {
            case ("GPA"): // Ein-/Ausblenden
              // The item can be used only when the last assigned track has velocity data and a
              // data editor is open.
              menuItem.Checked = m_fShowVelocityWindow; menuItem.Enabled = (m_fIsVelocityCapable && m_gpsElementServer.IGpsDataEditor != null);
              break;
            default:
              menuItem.Enabled = true; 
              break;
          }
      }
      else
      {
        foreach (ToolStripItem menuItem in (sender as ToolStripMenuItem).DropDownItems)
          switch (menuItem.Name)
          {
            case ("GPA"): // Ein-/Ausblenden
              (menuItem as ToolStripMenuItem).Checked = m_fShowVelocityWindow; (menuItem as ToolStripMenuItem).Enabled = (m_fIsVelocityCapable && m_gpsElementServer.IGpsDataEditor != null);
              break;
            default:
              // Drop-down entries that are not ToolStripMenuItems are left untouched.
              if (menuItem is ToolStripMenuItem) (menuItem as ToolStripMenuItem).Enabled = true;
              break;
          }
      }
    }

    #endregion // Event Handler
  }
}
