/*
 * Plugs a client into a GPS element server. After Inititialize stores the server, the client
 * builds a "&Client" menu either from classic MenuItems or from ToolStripMenuItems. Both menu
 * styles share one popup handler and one click handler, each keyed by the item Name. The popup
 * handler enables WDK only when the server has waypoints. The click handler either rewrites
 * waypoint dates from matching Desc/Cmt text, reports the lengths of tracks the user picks, or
 * shows a not-implemented notice.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Reflection;
using SoldeVex.CaltaZo;

namespace CaltaZoGpsElementsClient
{
	public class CaltaZoGpsElementsClient : IGpsElementClient, IGpsElementClient2
	{
		#region Data
		protected static readonly log4net.ILog log = log4net.LogManager.GetLogger( System.Reflection.MethodBase.GetCurrentMethod().DeclaringType );

		private const string cs_clientName = "CaltaZoGpsElementsClient" ;
		/// <summary>
		/// Identifier written out as clientName by OnWriteData and compared against in OnReadData,
		/// so both stay consistent only through this constant.
		/// </summary>
		private const string cs_clientID = "96C97E05-4B2C-4656-BD35-A1D4AF9E71B7" ;

		/// <summary>
		/// Set by Inititialize and used without a null check by the popup and click handlers, so
		/// Inititialize must run before any menu is opened.
		/// </summary>
		private IGpsElementServer m_gpsElementServer;
		#endregion

		#region GpsElement-Interface-Implementierung
		public CaltaZoGpsElementsClient()
		{
      log.InfoFormat("** {0}: Startup", cs_clientName);
    }

    bool IGpsElementClient.Inititialize( IGpsElementServer gpsElementServer)
		{
      log.InfoFormat("** {0}: {1}", cs_clientName, MethodBase.GetCurrentMethod().Name);
      m_gpsElementServer = gpsElementServer;
			return true;
		}

		/// <summary>
		/// Leaves fAddToMainMenu as the caller passed it, unlike GetToolStripMenu. The item Names
		/// WDK, LAT and MP3 are the keys the popup and click handlers switch on, so renaming one
		/// requires changing both handlers.
		/// </summary>
		MenuItem IGpsElementClient.GetMenu(ref bool fAddToMainMenu)
		{
      log.InfoFormat("** {0}: {1}", cs_clientName, MethodBase.GetCurrentMethod().Name);
      var menuItems = new List<MenuItem>();

      EventHandler onMenuItemClicked = new EventHandler(OnMenuItemClicked);
      MenuItem menuItem;

      menuItem = new MenuItem("&Wegpunktdatumskorrektur...", onMenuItemClicked);
      menuItem.Name = "WDK";
      menuItems.Add(menuItem);

      menuItem = new MenuItem("&Länge ausgewählter Tracks", onMenuItemClicked);
      menuItem.Name = "LAT";
      menuItems.Add(menuItem);

      menuItem = new MenuItem("Menüpunkt &3", onMenuItemClicked);
      menuItem.Name = "MP3";
      menuItems.Add(menuItem);

      MenuItem menuMe = new MenuItem("&Client", menuItems.ToArray());
      menuMe.Popup += OnMenuPopup;
      return menuMe;
    }

    /// <summary>
    /// Serves both menu styles: the ToolStrip branch returns early, otherwise sender is treated as
    /// a classic MenuItem. In either branch WDK is enabled only if the server currently holds at
    /// least one waypoint, and every other item is enabled.
    /// </summary>
    private void OnMenuPopup(object sender, EventArgs e)
    {
      if (sender is ToolStripMenuItem)
      {
        foreach (ToolStripItem toolStripItem in (sender as ToolStripMenuItem).DropDownItems)
        {
          toolStripItem.Enabled = toolStripItem.Name != "WDK" || m_gpsElementServer.GpsWaypoints().Count > 0;
        }
        return;
      }

      foreach (MenuItem menuItem in (sender as MenuItem).MenuItems)
      {
        switch (menuItem.Name)
        {
          case "WDK":
            menuItem.Enabled = m_gpsElementServer.GpsWaypoints().Count > 0;
            break;
          default:
            menuItem.Enabled = true;
            break;
        }
      }
    }

    void IGpsElementClient.OnPaint( GpsPaintManager gpsPaintManager, bool fOnBeginPaint)
    {
		}

		bool IGpsElementClient.OnReadData( GpsDataEditor gpsDataEditor, string clientName, string innerXml)
		{
      log.InfoFormat("** {0}: {1}", cs_clientName, MethodBase.GetCurrentMethod().Name);
			// Returns true only for data tagged with this client's ID; innerXml is not read.
			if (clientName == cs_clientID)
			{
				return true;
			}
			else return false;
		}

		string IGpsElementClient.OnWriteData( GpsDataEditor gpsDataEditor, out string clientName)
		{
      log.InfoFormat("** {0}: {1}", cs_clientName, MethodBase.GetCurrentMethod().Name);
			// The ID goes out through clientName while the return value is null.
			clientName = cs_clientID;
			return null;
		}
    #endregion

    #region New GpsElement-Interface Implementation
    ToolStripMenuItem IGpsElementClient2.GetToolStripMenu(ref bool fAddToMainMenu)
    {
      var menuItems = new List<ToolStripItem>();

      EventHandler onMenuItemClicked = new EventHandler(OnMenuItemClicked);
      ToolStripMenuItem menuItem;

      menuItem = new ToolStripMenuItem("&Wegpunktdatumskorrektur...", null, onMenuItemClicked);
      menuItem.Name = "WDK";
      menuItems.Add(menuItem);

      menuItem = new ToolStripMenuItem("&Länge ausgewählter Tracks", null, onMenuItemClicked);
      menuItem.Name = "LAT";
      menuItems.Add(menuItem);

      menuItem = new ToolStripMenuItem("Menüpunkt &3", null, onMenuItemClicked);
      menuItem.Name = "MP3";
      menuItems.Add(menuItem);

      var menuMe = new ToolStripMenuItem("&Client");
      menuMe.DropDownItems.AddRange(menuItems.ToArray());
      menuMe.DropDownOpening += OnMenuPopup;
      // The ToolStrip menu always tells the caller not to add it to the main menu.
      fAddToMainMenu = false;
      return menuMe;
    }
    #endregion

    #region Menu-Event-Handlers
    private void OnMenuItemClicked(object sender, EventArgs e)
    {
      string name = (sender is MenuItem) ? (sender as MenuItem).Name
                                         : (sender as ToolStripMenuItem).Name;

      switch (name)
      {
        case "WDK":
          int numberOfDataChanges = 0;
          foreach (GpsWaypoint gpsWaypoint in m_gpsElementServer.GpsWaypoints())
          {
            try
            {
              string desc = gpsWaypoint.Desc;
              // Only waypoints whose Desc is non-null and identical to Cmt are candidates.
              // TryParse uses the current culture, and the parsed value is stored in DateTimeUTC
              // without any conversion here.
              if (desc != null && desc == gpsWaypoint.Cmt)
              {
                DateTime utcTime;
                if (DateTime.TryParse(desc, out utcTime))
                {
                  gpsWaypoint.DateTimeUTC = utcTime;
                  // When Str.IsInt accepts the Name, Name is copied to Cmt and Desc is cleared, so
                  // a later run no longer matches that waypoint; otherwise Desc and Cmt stay
                  // equal. The count rises for every successful parse either way.
                  if (SoldeVex.Utilities.Str.IsInt(gpsWaypoint.Name))
                  {
                    gpsWaypoint.Cmt = gpsWaypoint.Name;
                    gpsWaypoint.Desc = null;
                  }
                  numberOfDataChanges++;
                }
              }
            }
            catch (Exception ex)
            {
              // A failure on one waypoint is logged and the loop continues with the next.
              log.Error(ex.Message);
            }
          }
          // {0,3} and {1,3} right-align the counts to width three, so 7 becomes "  7". The server
          // is passed as the owner window through an as-cast.
          MessageBox.Show(m_gpsElementServer as IWin32Window,
                          String.Format("Anzahl der Wegpunkte:  {0,3}" + Environment.NewLine + "Anzahl der Änderungen: {1,3}",
                                        m_gpsElementServer.GpsWaypoints().Count,
                                        numberOfDataChanges),
                          cs_clientName,
                          MessageBoxButtons.OK,
                          MessageBoxIcon.Information);
          break;

        case "LAT":
          List<GpsTrack> gpsTracks = m_gpsElementServer.GpsTracks();
          m_gpsElementServer.SetStatusBarText("CaltaZo Client: Number of Tracks is " + gpsTracks.Count.ToString());
          // With no tracks, only the status bar text changes and no dialog opens.
          if (gpsTracks.Count > 0)
          {
            var dlgTrackSelect = new GpsDlgTrackSelect(new ArrayList(gpsTracks.ToArray()));
            if (dlgTrackSelect.ShowDialog(m_gpsElementServer as IWin32Window) == DialogResult.OK)
            {
              GpsTrack[] selectedTracks = dlgTrackSelect.GpsResult;
              if (selectedTracks != null)
              {
                foreach (var selectedTrack in selectedTracks)
                {
                  // Shows one message box per selected track. {0:F0} rounds the length to whole
                  // units, so 1234.6 shows as 1235.
                  MessageBox.Show(m_gpsElementServer as IWin32Window,
                                   String.Format("Der Track '{1}' ist {0:F0} m lang!",
                                                 selectedTrack.GpsLength(null), selectedTrack.Name),
                                 "CaltaZo Client",
                                 MessageBoxButtons.OK,
                                 MessageBoxIcon.Information);
                }
              }
            }
          }
          break;

        default:
          // Reached by MP3, whose label is a placeholder.
          MessageBox.Show(m_gpsElementServer as IWin32Window, "Dieser Menüpunkt ist noch nicht implementiert!");
          break;
      }
    }
    #endregion
  }
}
