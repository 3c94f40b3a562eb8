/*
 * Presents a dialog in which the user checks tile-server base maps and overlays, reads a remark
 * for the highlighted row, sees six tile counts, and sets online or offline mode and the
 * follow-maps options. The caller passes in the registry entry through IExtendedChild, then the
 * map lists, remarks, statistics and preselection through the Gps setters. Counts and preselection
 * are only stored until Load applies them, so those setters must run before the form is shown.
 * After closing, the getters read the controls directly. Load restores the window layout from one
 * registry string that FormClosed writes back in the same comma-separated order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Diagnostics;
using System.ComponentModel;

using WindowsUtilities = SoldeVex.Windows.Utilities;

namespace SoldeVex.TileServerBackgroundProvider
{
	/// <summary>
	/// Summary description for TileServerDlgParameters.
	/// </summary>
	public class TileServerDlgParameters : System.Windows.Forms.Form, Utilities.IExtendedChild
	{
        #region Local constants.

        /// <summary>
        /// The registry value name is this prefix plus cs_position.
        /// </summary>
        private const string cs_assembly = "TileServerBackgroundProvider\\";
        /// <summary>
        /// Joined with cs_assembly, this gives the one value name that both Load reads and
        /// FormClosed writes.
        /// </summary>
        private const string cs_position = "Position";

        #endregion Local constants.

		/// <summary>
		/// The upper panel holds splitContainerLists and the fixed-size lower panel holds the
		/// remarks box.
		/// </summary>
		private System.Windows.Forms.SplitContainer splitContainerList;
		private System.Windows.Forms.Button buttonHelp;
		private System.Windows.Forms.Button buttonOk;
		private System.Windows.Forms.Button buttonCancel;
		/// <summary>
		/// The left panel holds the lists and the fixed right panel holds the buttons and the three
		/// group boxes.
		/// </summary>
		private System.Windows.Forms.SplitContainer splitContainerMain;
		private System.Windows.Forms.RichTextBox richTextBoxDetails;
		/// <summary>
		/// Base maps sit above overlays; Load restores only this container's splitter distance.
		/// </summary>
		private System.Windows.Forms.SplitContainer splitContainerLists;
		/// <summary>
		/// Each row's Tag holds its TileServerMap, and ItemChecked keeps a user's check to one map
		/// here.
		/// </summary>
		private System.Windows.Forms.ListView listViewBasiskarten;
        private System.Windows.Forms.ColumnHeader columnZoom;
        private System.Windows.Forms.ColumnHeader columnName;
        private System.Windows.Forms.ColumnHeader columnID;
        private System.Windows.Forms.ColumnHeader columnUrl;
		private System.Windows.Forms.ListView listViewOverlays;
        private System.Windows.Forms.ColumnHeader columnOverlayZoom;
        private System.Windows.Forms.ColumnHeader columnOverlayID;
        private System.Windows.Forms.ColumnHeader columnOverlayName;
        private System.Windows.Forms.ColumnHeader columnOverlayUrl;
        private System.Windows.Forms.ColumnHeader columnAuswahl;
        private System.Windows.Forms.ColumnHeader columnOverlayAuswahl;
		private System.Windows.Forms.GroupBox groupBox;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label labelServerAktuell;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label9;
		private System.Windows.Forms.Label labelCacheGesamt;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label labelCacheAktuell;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label labelServerGesamt;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label labelLocalGesamt;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.Label labelLocalAktuell;
		private System.Windows.Forms.Label label11;
		private System.Windows.Forms.GroupBox groupBoxOnOffline;
		private System.Windows.Forms.RadioButton radioButtonOffline;
		private System.Windows.Forms.RadioButton radioButtonOnline;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.CheckBox checkBoxFollowMapsWhenPrinting;
        private System.Windows.Forms.NumericUpDown numericUpDownFollowMapsTransparency;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.NumericUpDown numericUpDownFollowMapsLevel;
        private System.Windows.Forms.CheckBox checkBoxFollowMapsNow;
        /// <summary>
        /// Set only through IExtendedChild.RegistryEntry; while it is null, Load and FormClosed
        /// skip the position handling.
        /// </summary>
        private WindowsUtilities.RegistryEntry m_regApplEntry = null;

		#region Eigene Felder, Properties und Methoden

		/// <summary>
		/// The preselection is held here until Load checks the matching rows by CaltaZoID.
		/// </summary>
		private TileServerMap[] m_gpsSelectedMaps = null;
		/// <summary>
		/// The keys are map IDs written as decimal strings, and the values are the remark texts.
		/// </summary>
		private Hashtable       m_hashtableBemerkungen = null;
		/// <summary>
		/// All six counts start at -1, which Load reads as not supplied and shows as a blank label.
		/// </summary>
		private int		m_iLocalAktuell = -1;
		private int		m_iServerAktuell = -1;
		private int		m_iCacheAktuell = -1;
		private int		m_iLocalGesamt = -1;
		private int		m_iServerGesamt = -1;
		private int		m_iCacheGesamt = -1;

		public Hashtable DevelopersAid = new Hashtable ();

		/// <summary>
		/// Zum Füllen lassen der Listen für Basiskarten und Overlays von außen.
		/// </summary>
		public List<TileServerMap []> GpsMaps
		{
			set
			{
				// Index 0 must hold the base maps and index 1 the overlays. Any other count is
				// ignored. Rows are appended, so setting this twice lists each map twice.
				if ( (value != null) && (value.Count == 2) )
				{
					ListView [] lviews = { this.listViewBasiskarten, this.listViewOverlays };
                    for ( int iCounter = 0; iCounter < 2; iCounter++ )
					{
						foreach ( TileServerMap map in value [ iCounter ] )
						{
							// The item text stays empty for the checkbox column. The subitems
							// follow the column order ID, Name, Zoom, URL.
							ListViewItem lvitem = new ListViewItem ();
							// The ID becomes a decimal string, e.g. 42 -> "42", the same form the
							// remark table uses as its key.
							lvitem.SubItems.Add ( new ListViewItem.ListViewSubItem ( lvitem, Convert.ToString ( map.CaltaZoID ) ) );
							lvitem.SubItems.Add ( new ListViewItem.ListViewSubItem ( lvitem, map.Name ) );
							lvitem.SubItems.Add ( new ListViewItem.ListViewSubItem ( lvitem, map.Zoom ) );
                            lvitem.SubItems.Add(new ListViewItem.ListViewSubItem(lvitem, map.Url));
							// Every handler casts Tag back to TileServerMap to read CaltaZoID.
							lvitem.Tag = map;

							lviews [ iCounter ].Items.Add ( lvitem );
						}
					}
				}
			}
		}

		/// <summary>
		/// Zum Füllen lassen der Bemerkungen zu den Karten von außen.
		/// </summary>
		public System.Collections.Hashtable GpsBemerkungen
		{
			set
			{
				// The field holds a reference to the caller's table, so later changes to it appear
				// on the next row selection. Both SelectedIndexChanged handlers index this field,
				// so it must be set before the user can select a row.
				m_hashtableBemerkungen = value;
			}
		}

		/// <summary>
		/// Von außen kann man hiermit die Statistikinformationen an diesen Dialog weitergeben.<br></br>
		/// Der Dialog zeigt sie dann in geeigneter Form an.
		/// </summary>
		/// <param name="iLocalAktuell">Anzahl der im Dateisystem vorhandenen Kacheln für die angeforderten Straße(n).</param>
		/// <param name="iServerAktuell">Anzahl der vom OSM-kompatiblen Server(n) zu ladenden Kacheln für die angeforderten Straße(n).</param>
		/// <param name="iCacheAktuell">Anzahl der aus dem Cache zu ladenden Kacheln für die angeforderte Straße(n).</param>
		/// <param name="iLocalGesamt">Anzahl der im Dateisystem vorhandenen Kacheln.</param>
		/// <param name="iServerGesamt">Anzahl der vom Server zu ladenden Kacheln.</param>
		/// <param name="iCacheGesamt">Anzahl der aus dem Cache zu ladenden Kacheln.</param>
		public void GpsStatistik ( 
			int iLocalAktuell, int iServerAktuell, int iCacheAktuell, 
			int iLocalGesamt, int iServerGesamt, int iCacheGesamt )
		{
			// The labels are only written in Load, so a call after the dialog is shown changes
			// nothing on screen.
			m_iLocalAktuell = iLocalAktuell;
			m_iServerAktuell = iServerAktuell;
			m_iCacheAktuell = iCacheAktuell;
			m_iLocalGesamt = iLocalGesamt;
			m_iServerGesamt = iServerGesamt;
			m_iCacheGesamt = iCacheGesamt;
		}

		/// <summary>
		/// Zum Auslesen des/der selektierten Layers, bzw. jeder selektierten Karte durch den Anwender im Dialog.
		/// </summary>
		/// <returns>Null, falls weder eine Basis- noch eine Overlayeinheit selektiert wurde.</returns>
		public TileServerMap [] GpsSelectedMaps
		{
			get
			{
				List<TileServerMap> selMaps = new List<TileServerMap> ();

				// The result lists base maps before overlays, each in row order, e.g. one checked
				// base map and two checked overlays give three entries.
				ListView [] lviews = { this.listViewBasiskarten, this.listViewOverlays };
				foreach ( ListView lview in lviews )
				{
					foreach ( ListViewItem lvitem in lview.Items )
					{
						// Every row comes from GpsMaps, so Tag is always a TileServerMap here.
						if ( lvitem.Checked )
                            selMaps.Add ( lvitem.Tag as TileServerMap );
					}
				}

				// Null, not an empty array, is returned when nothing is checked in either list.
				return ( selMaps.Count == 0 ? null : selMaps.ToArray () );
			}

			set
			{
				// This only stores the maps. They are checked in Load, so this must be set before
				// the dialog is shown. The getter reads the checkboxes, not this field.
				m_gpsSelectedMaps = value;
			}
		}

		/// <summary>
		/// Hiermit kann der Zustand des Dialogs abgefragt werden - Online =true oder Offline = false.
		/// </summary>
		public bool GpsWorkOnline
		{
			get
			{
				// The designer starts with Online checked, so this returns true unless the setter
				// or the user chose Offline.
				return ( this.radioButtonOnline.Checked );
			}

			set
			{
				// Both buttons share one group box, so checking one clears the other.
				if ( value )
					this.radioButtonOnline.Checked = true;
				else
					this.radioButtonOffline.Checked = true;
			}
		}

		/// <summary>
		/// Der Bediener darf (true) oder darf nicht (false) zwischen online und offline umschalten.
		/// </summary>
		public bool GpsWorkOnlineAllowed
		{
			set
			{
				// Disabling the group still lets GpsWorkOnline read and set the current choice.
				this.groupBoxOnOffline.Enabled = value;
			}
		}

		/// <summary>
		/// Die Basiskarte soll der Dialog bei der gegebenen Auflösungsstufe automatisch auswählen (true).
		/// </summary>
		public bool GpsFollowMapsNow
		{
			get
			{
				return ( this.checkBoxFollowMapsNow.Checked );
			}

			set
			{
				this.checkBoxFollowMapsNow.Checked = value;
            }
		}

        /// <summary>
        /// Sollen die bei der gegebenen Auflösungsstufe anzuzeigenden
        /// Basiskarten auch beim Drucken gelten.
        /// </summary>
        public bool GpsFollowMapsWhenPrinting
        {
            get
            {
                // The value is read even while the checkbox is disabled, so it may differ from
                // what the user could change.
                return ( this.checkBoxFollowMapsWhenPrinting.Checked );
            }

            set
            {
                this.checkBoxFollowMapsWhenPrinting.Checked = value;
            }
        }

        /// <summary>
        /// Die Auflösungsstufe, bei der eine automatische
        /// Auswahl der Basiskarten erfolgen soll.
        /// </summary>
        public int GpsFollowMapsLevel
        {
            get
            {
                // NumericUpDown holds a decimal; with whole-number bounds and no decimal places
                // the cast loses nothing.
                return ( (int) this.numericUpDownFollowMapsLevel.Value );
            }
            
            set
            {
                // Values outside 4..18 are ignored and the previous value (designer default 16) is
                // kept.
                if ( this.numericUpDownFollowMapsLevel.Minimum <= value && 
                    value <= this.numericUpDownFollowMapsLevel.Maximum )
                    this.numericUpDownFollowMapsLevel.Value = value;
            }
        }

        /// <summary>
        /// Die Transparenz, mit der die Basiskarten angezeigt
        /// werden sollen.
        /// </summary>
        public int GpsFollowMapsTransparency
        {
            get
            {
                // The range is 0..90, with 0 as the default minimum, so the cast gives a whole
                // percentage figure.
                return ( (int) this.numericUpDownFollowMapsTransparency.Value );
            }
            
            set
            {
                // Values outside 0..90 are ignored and the previous value (designer default 80) is
                // kept.
                if ( this.numericUpDownFollowMapsTransparency.Minimum <= value && 
                    value <= this.numericUpDownFollowMapsTransparency.Maximum )
                    this.numericUpDownFollowMapsTransparency.Value = value;
            }
        }

		#endregion

		#region Eigene Form Events

        /// <summary>
        /// Load runs once before the first display, which is why every store-only setter must
        /// already have been called.
        /// </summary>
        private void TileServerDlgParameters_Load(object sender, EventArgs e)
        {
            if ( m_regApplEntry != null )
            {
                // Position des Fensters wiederherstellen.
                try
                {
                    // A non-numeric field makes Convert.ToInt32 throw into the empty catch, and
                    // the dialog then keeps the designer size and position.
                    string strPosition = m_regApplEntry.GetValue ( cs_assembly + cs_position, null );
                    if ( Utilities.Str.IsValid ( strPosition ) )
                    {
                        string [] astrPositions = strPosition.Split ( ',' );
                        // At least Left, Top, Width and Height must be present; a shorter entry is
                        // ignored.
                        if ( astrPositions.Length > 3 )
                        {
                            this.Left = Convert.ToInt32 ( astrPositions [ 0 ] );
                            this.Top = Convert.ToInt32 ( astrPositions [ 1 ] );
                            this.Width = Convert.ToInt32 ( astrPositions [ 2 ] );
                            this.Height = Convert.ToInt32 ( astrPositions [ 3 ] );
                            // Load is wired on this form, so sender is the dialog itself.
                            WindowsUtilities.FormUtilities.AdjustPositionAndSize ( sender as Form, this.Left, this.Top, this.Width, this.Height );
							// Field 6 is the splitContainerLists distance written in FormClosed,
							// so the saved string has seven fields, e.g.
							// "100,50,775,437,620,396,189".
							if ( astrPositions.Length > 4 )
							{
								// Merke die Positionen der Splitter.
								WindowsUtilities.FormUtilities.SetSplitterDistance ( this.splitContainerLists, astrPositions [ 6 ] );
							}
                        }
                    }
                }
                catch
                {
                }
            }

			// -1 marks a count never passed through GpsStatistik. The label is then blank instead
			// of showing the designer placeholder such as "1000".
			this.labelLocalGesamt.Text = ( m_iLocalGesamt == -1 ? null : m_iLocalGesamt.ToString () );
			this.labelLocalAktuell.Text = ( m_iLocalAktuell == -1 ? null : m_iLocalAktuell.ToString () );
			this.labelCacheGesamt.Text =  ( m_iCacheGesamt == -1 ? null : m_iCacheGesamt.ToString () );
			this.labelCacheAktuell.Text =  ( m_iCacheAktuell == -1 ? null : m_iCacheAktuell.ToString () );
			this.labelServerGesamt.Text =  ( m_iServerGesamt == -1 ? null : m_iServerGesamt.ToString () );
			this.labelServerAktuell.Text =  ( m_iServerAktuell == -1 ? null : m_iServerAktuell.ToString () );

			// Evtl. zuvor runtergegebene ausgewählte Layer anzeigen.
			int iFound = 0;
			// Matching compares CaltaZoID values, so a passed-in map counts as found even if it is
			// a different object from the one in the row's Tag.
			if ( m_gpsSelectedMaps != null )
			{
				ListView[] lviews = { this.listViewBasiskarten, this.listViewOverlays };
				foreach ( ListView lview in lviews )
				{
					foreach ( ListViewItem lvitem in lview.Items )
					{
                        foreach ( TileServerMap map in m_gpsSelectedMaps )
						{
							// Checking items here raises ItemChecked, but the focus guard in that
							// handler leaves the preselection untouched.
							TileServerMap item = lvitem.Tag as TileServerMap;
							if ( item.CaltaZoID == map.CaltaZoID )
							{
								lvitem.Checked = true;
								// iFound counts matches across both lists, and the search stops
								// once every map passed in has been found. The break moves on to
								// the next item after its first match.
								if ( ++iFound == m_gpsSelectedMaps.Length )
									return;
								break;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// This handler runs after OK and after Cancel alike, so the layout is saved either way.
		/// Fields 4 and 5 hold the splitContainerMain and splitContainerList distances, and field 6
		/// holds splitContainerLists.
		/// </summary>
		private void TileServerDlgParameters_FormClosed(object sender, FormClosedEventArgs e)
		{
            if ( m_regApplEntry != null )
            {
                // Position des Fensters sichern.
                m_regApplEntry.SetValue ( 
                    cs_assembly + cs_position,
                    this.Left + "," + this.Top + "," + this.Width + "," + this.Height + "," +
                    splitContainerMain.SplitterDistance + "," + splitContainerList.SplitterDistance + "," + splitContainerLists.SplitterDistance );
            }
		}

		private void TileServerDlgParameters_FormClosing(object sender, FormClosingEventArgs e)
		{
		}

		private void listViewBasiskarten_ColumnClick(object sender, ColumnClickEventArgs e)
		{
		}


		private void listViewBasiskarten_DoubleClick(object sender, EventArgs e)
		{
		}

        private void listViewBasiskarten_Click(object sender, System.EventArgs e)
        {
        }

		private void listViewBasiskarten_ItemChecked(object sender, ItemCheckedEventArgs e)
		{
			ListView lview = sender as ListView;
			// Only user clicks enforce the single choice. The list is not focused while Load or
			// GpsMaps check items, so several preselected maps stay checked. This handler is wired
			// only to listViewBasiskarten, so overlays may be checked in any number.
			if ( lview.Focused )
			{
				// Bei mehrfach x ausgewählten Items nur die zuletzt ausgewählte ausgewählt lassen.
				ListViewItem lvitemLast = e.Item;
                // Rows are told apart by ID, not by reference, so two rows that share a CaltaZoID
                // both stay checked.
                int iGId = ( lvitemLast.Tag as TileServerMap ).CaltaZoID;
				// Unchecking is left alone, so the user can end with no base map checked, and
				// GpsSelectedMaps may then hold only overlays or be null.
				if ( lvitemLast.Checked )
				{
					foreach ( ListViewItem lvitem in lview.Items )
                        if ( ( lvitem.Tag as TileServerMap ).CaltaZoID != iGId && lvitem.Checked )
							lvitem.Checked = false;
				}
			}
		}

		private void listViewBasiskarten_SelectedIndexChanged(object sender, EventArgs e)
		{
			ListView lview = sender as ListView;
			// This event also fires when the selection is cleared. With nothing selected, the
			// details box keeps the last remark.
			if ( lview.SelectedItems.Count == 1 )
			{
				// The list uses single selection, so index 0 is the only selected row.
				int iGId = ( lview.SelectedItems [ 0 ].Tag as TileServerMap ).CaltaZoID;
				// Remarks are keyed by the ID as a decimal string, e.g. 42 -> "42". A missing key
				// gives null, which leaves the details box empty.
				richTextBoxDetails.Text = m_hashtableBemerkungen [ "" + iGId ] as string;
			}
		}

		/// <summary>
		/// This mirrors the base-map handler. Both lists write into the same details box, so the
		/// row selected last in either list decides the remark shown.
		/// </summary>
		private void listViewOverlays_SelectedIndexChanged(object sender, EventArgs e)
		{
			ListView lview = sender as ListView;
			if ( lview.SelectedItems.Count == 1 )
			{
				int iGId = ( lview.SelectedItems [ 0 ].Tag as TileServerMap ).CaltaZoID;
				richTextBoxDetails.Text = m_hashtableBemerkungen [ "" + iGId ] as string;
			}
		}

		private void listViewOverlays_ItemSelectionChanged ( object sender, ListViewItemSelectionChangedEventArgs e )
		{
		}

		private void buttonHelp_Click(object sender, EventArgs e)
		{
            // The F1 key, the title-bar help button and the Hilfe button all reach this one call.
            Process.Start ( "https://www.help.example/GPS/Spezial/D/CaltaZoOsmDatenOnline.html" );
		}

		private void TileServerDlgParameters_HelpButtonClicked(object sender, CancelEventArgs e)
		{
			// The EventArgs are not read by buttonHelp_Click, so null is passed.
			this.buttonHelp_Click ( sender, null );
		}

		private void TileServerDlgParameters_HelpRequested(object sender, HelpEventArgs hlpevent)
		{
			// buttonHelp_Click ignores both arguments, so passing the form as sender does not
			// change what it does.
			this.buttonHelp_Click ( sender, null );
			// Marking the request handled stops F1 help from bubbling further.
			hlpevent.Handled = true;
		}

		#endregion

		#region Designer generierte Events

		private void radioButtonOnline_CheckedChanged(object sender, EventArgs e)
		{
		}

		private void radioButtonOffline_CheckedChanged(object sender, EventArgs e)
		{
		}

        private void checkBoxFollowMapsNow_CheckedChanged(object sender, EventArgs e)
        {
            // The three dependent controls are enabled only while the checkbox is checked; the
            // designer starts them disabled. Setting GpsFollowMapsNow to true raises
            // CheckedChanged and enables them.
            this.checkBoxFollowMapsWhenPrinting.Enabled = this.numericUpDownFollowMapsLevel.Enabled = 
                this.numericUpDownFollowMapsTransparency.Enabled = this.checkBoxFollowMapsNow.Checked;
        }

        #endregion

        #region IExtendedChild Members

        /// <summary>
        /// This is an explicit interface member, so a caller must cast the dialog to
        /// Utilities.IExtendedChild to set it; it has no getter.
        /// </summary>
        WindowsUtilities.RegistryEntry Utilities.IExtendedChild.RegistryEntry
        {
            set 
            {
                m_regApplEntry = value;
            }
        }

        #endregion

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Setup must run after InitializeComponent, because the controls set below exist only once
        /// it has returned.
        /// </summary>
        public TileServerDlgParameters ()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// This replaces the designer title.
			this.Text = "Auswahl der OSM-Layer";
			// With full-row select, a click on any column selects the row and so raises
			// SelectedIndexChanged, which shows its remark.
			this.listViewBasiskarten.FullRowSelect = true;
			// With a single selection, SelectedIndexChanged shows exactly one remark.
			// listViewBasiskarten is already set this way in the designer.
			this.listViewOverlays.MultiSelect = false;
			// FullRowSelect gives the overlay list the same row behaviour as the base-map list.
			this.listViewOverlays.FullRowSelect = true;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// The managed container is released only on an explicit Dispose, not on finalization.
			if( disposing )
			{
				// InitializeComponent as shown never assigns components, so this check normally
				// finds null.
				if(components != null)
				{
					components.Dispose();
				}
			}
			// Form.Dispose releases the child controls and the window handle, so they need no
			// separate disposal here.
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TileServerDlgParameters));
			this.splitContainerList = new System.Windows.Forms.SplitContainer();
			this.splitContainerLists = new System.Windows.Forms.SplitContainer();
			this.listViewBasiskarten = new System.Windows.Forms.ListView();
			this.columnAuswahl = new System.Windows.Forms.ColumnHeader();
			this.columnID = new System.Windows.Forms.ColumnHeader();
            this.columnName = new System.Windows.Forms.ColumnHeader();
            this.columnZoom = new System.Windows.Forms.ColumnHeader();
			this.columnUrl = new System.Windows.Forms.ColumnHeader();
			this.listViewOverlays = new System.Windows.Forms.ListView();
			this.columnOverlayAuswahl = new System.Windows.Forms.ColumnHeader();
			this.columnOverlayID = new System.Windows.Forms.ColumnHeader();
			this.columnOverlayName = new System.Windows.Forms.ColumnHeader();
			this.columnOverlayZoom = new System.Windows.Forms.ColumnHeader();
			this.columnOverlayUrl = new System.Windows.Forms.ColumnHeader();
			this.richTextBoxDetails = new System.Windows.Forms.RichTextBox();
			this.groupBox = new System.Windows.Forms.GroupBox();
			this.label2 = new System.Windows.Forms.Label();
			this.labelLocalGesamt = new System.Windows.Forms.Label();
			this.label8 = new System.Windows.Forms.Label();
			this.labelLocalAktuell = new System.Windows.Forms.Label();
			this.label11 = new System.Windows.Forms.Label();
			this.label9 = new System.Windows.Forms.Label();
			this.labelCacheGesamt = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.labelCacheAktuell = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.labelServerGesamt = new System.Windows.Forms.Label();
			this.label6 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.labelServerAktuell = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.buttonHelp = new System.Windows.Forms.Button();
			this.buttonOk = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.splitContainerMain = new System.Windows.Forms.SplitContainer();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.checkBoxFollowMapsWhenPrinting = new System.Windows.Forms.CheckBox();
            this.numericUpDownFollowMapsTransparency = new System.Windows.Forms.NumericUpDown();
            this.label13 = new System.Windows.Forms.Label();
            this.numericUpDownFollowMapsLevel = new System.Windows.Forms.NumericUpDown();
            this.checkBoxFollowMapsNow = new System.Windows.Forms.CheckBox();
            this.groupBoxOnOffline = new System.Windows.Forms.GroupBox();
            this.radioButtonOffline = new System.Windows.Forms.RadioButton();
            this.radioButtonOnline = new System.Windows.Forms.RadioButton();
			((System.ComponentModel.ISupportInitialize)(this.splitContainerList)).BeginInit();
			this.splitContainerList.Panel1.SuspendLayout();
			this.splitContainerList.Panel2.SuspendLayout();
			this.splitContainerList.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.splitContainerLists)).BeginInit();
			this.splitContainerLists.Panel1.SuspendLayout();
			this.splitContainerLists.Panel2.SuspendLayout();
			this.splitContainerLists.SuspendLayout();
			this.groupBox.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.splitContainerMain)).BeginInit();
			this.splitContainerMain.Panel1.SuspendLayout();
			this.splitContainerMain.Panel2.SuspendLayout();
			this.splitContainerMain.SuspendLayout();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownFollowMapsTransparency)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownFollowMapsLevel)).BeginInit();
            this.groupBoxOnOffline.SuspendLayout();
			this.SuspendLayout();
			// 
			// splitContainerList
			// 
			this.splitContainerList.Dock = System.Windows.Forms.DockStyle.Fill;
			this.splitContainerList.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
			this.splitContainerList.IsSplitterFixed = true;
			this.splitContainerList.Location = new System.Drawing.Point(0, 0);
			this.splitContainerList.Name = "splitContainerList";
			this.splitContainerList.Orientation = System.Windows.Forms.Orientation.Horizontal;
			// 
			// splitContainerList.Panel1
			// 
			this.splitContainerList.Panel1.Controls.Add(this.splitContainerLists);
			// 
			// splitContainerList.Panel2
			// 
			this.splitContainerList.Panel2.Controls.Add(this.richTextBoxDetails);
			this.splitContainerList.Size = new System.Drawing.Size(620, 437);
			this.splitContainerList.SplitterDistance = 396;
			this.splitContainerList.TabIndex = 0;
			// 
			// splitContainerLists
			// 
			this.splitContainerLists.Dock = System.Windows.Forms.DockStyle.Fill;
			this.splitContainerLists.Location = new System.Drawing.Point(0, 0);
			this.splitContainerLists.Name = "splitContainerLists";
			this.splitContainerLists.Orientation = System.Windows.Forms.Orientation.Horizontal;
			// 
			// splitContainerLists.Panel1
			// 
			this.splitContainerLists.Panel1.Controls.Add(this.listViewBasiskarten);
			// 
			// splitContainerLists.Panel2
			// 
			this.splitContainerLists.Panel2.Controls.Add(this.listViewOverlays);
			this.splitContainerLists.Size = new System.Drawing.Size(620, 396);
			this.splitContainerLists.SplitterDistance = 189;
			this.splitContainerLists.TabIndex = 1;
			// 
			// listViewBasiskarten
			// 
			this.listViewBasiskarten.CheckBoxes = true;
			this.listViewBasiskarten.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnAuswahl,
            this.columnID,
            this.columnName,
            this.columnZoom,
            this.columnUrl});
			this.listViewBasiskarten.Dock = System.Windows.Forms.DockStyle.Fill;
			this.listViewBasiskarten.HideSelection = false;
			this.listViewBasiskarten.Location = new System.Drawing.Point(0, 0);
			this.listViewBasiskarten.MultiSelect = false;
			this.listViewBasiskarten.Name = "listViewBasiskarten";
			this.listViewBasiskarten.Size = new System.Drawing.Size(620, 189);
			this.listViewBasiskarten.TabIndex = 0;
			this.listViewBasiskarten.UseCompatibleStateImageBehavior = false;
			this.listViewBasiskarten.View = System.Windows.Forms.View.Details;
            this.listViewBasiskarten.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.listViewBasiskarten_ColumnClick);
            this.listViewBasiskarten.ItemChecked += new System.Windows.Forms.ItemCheckedEventHandler(this.listViewBasiskarten_ItemChecked);
            this.listViewBasiskarten.SelectedIndexChanged += new System.EventHandler(this.listViewBasiskarten_SelectedIndexChanged);
            this.listViewBasiskarten.Click += new System.EventHandler(this.listViewBasiskarten_Click);
            this.listViewBasiskarten.DoubleClick += new System.EventHandler(this.listViewBasiskarten_DoubleClick);
			// 
			// columnAuswahl
			// 
			this.columnAuswahl.Text = "";
			this.columnAuswahl.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this.columnAuswahl.Width = 25;
			// 
			// columnID
			// 
			this.columnID.Text = "ID";
			this.columnID.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this.columnID.Width = 50;
			// 
			// columnName
			// 
			this.columnName.Text = "Name";
			this.columnName.Width = 175;
            // 
            // columnZoom
            // 
            this.columnZoom.Text = "Zoom";
            this.columnZoom.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.columnZoom.Width = 50;
			// 
			// columnUrl
			// 
			this.columnUrl.Text = "URL";
			this.columnUrl.Width = 350;
			// 
			// listViewOverlays
			// 
			this.listViewOverlays.CheckBoxes = true;
			this.listViewOverlays.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnOverlayAuswahl,
            this.columnOverlayID,
            this.columnOverlayName,
            this.columnOverlayZoom,
            this.columnOverlayUrl});
			this.listViewOverlays.Dock = System.Windows.Forms.DockStyle.Fill;
			this.listViewOverlays.HideSelection = false;
			this.listViewOverlays.Location = new System.Drawing.Point(0, 0);
			this.listViewOverlays.Name = "listViewOverlays";
			this.listViewOverlays.Size = new System.Drawing.Size(620, 203);
			this.listViewOverlays.TabIndex = 1;
			this.listViewOverlays.UseCompatibleStateImageBehavior = false;
			this.listViewOverlays.View = System.Windows.Forms.View.Details;
			this.listViewOverlays.ItemSelectionChanged += new System.Windows.Forms.ListViewItemSelectionChangedEventHandler(this.listViewOverlays_ItemSelectionChanged);
			this.listViewOverlays.SelectedIndexChanged += new System.EventHandler(this.listViewOverlays_SelectedIndexChanged);
			// 
			// columnOverlayAuswahl
			// 
			this.columnOverlayAuswahl.Text = "";
			this.columnOverlayAuswahl.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this.columnOverlayAuswahl.Width = 25;
			// 
			// columnOverlayID
			// 
			this.columnOverlayID.Text = "ID";
			this.columnOverlayID.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this.columnOverlayID.Width = 50;
			// 
			// columnOverlayName
			// 
			this.columnOverlayName.Text = "Name";
			this.columnOverlayName.Width = 175;
			// 
			// columnOverlayZoom
			// 
			this.columnOverlayZoom.Text = "Zoom";
			this.columnOverlayZoom.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this.columnOverlayZoom.Width = 50;
			// 
			// columnOverlayUrl
			// 
			this.columnOverlayUrl.Text = "URL";
			this.columnOverlayUrl.Width = 350;
			// 
			// richTextBoxDetails
			// 
			this.richTextBoxDetails.Dock = System.Windows.Forms.DockStyle.Fill;
			this.richTextBoxDetails.Location = new System.Drawing.Point(0, 0);
			this.richTextBoxDetails.Name = "richTextBoxDetails";
			this.richTextBoxDetails.Size = new System.Drawing.Size(620, 37);
			this.richTextBoxDetails.TabIndex = 0;
			this.richTextBoxDetails.Text = "";
			// 
			// groupBox
			// 
			this.groupBox.Controls.Add(this.label2);
			this.groupBox.Controls.Add(this.labelLocalGesamt);
			this.groupBox.Controls.Add(this.label8);
			this.groupBox.Controls.Add(this.labelLocalAktuell);
			this.groupBox.Controls.Add(this.label11);
			this.groupBox.Controls.Add(this.label9);
			this.groupBox.Controls.Add(this.labelCacheGesamt);
			this.groupBox.Controls.Add(this.label4);
			this.groupBox.Controls.Add(this.labelCacheAktuell);
			this.groupBox.Controls.Add(this.label5);
			this.groupBox.Controls.Add(this.labelServerGesamt);
			this.groupBox.Controls.Add(this.label6);
			this.groupBox.Controls.Add(this.label3);
			this.groupBox.Controls.Add(this.labelServerAktuell);
			this.groupBox.Controls.Add(this.label1);
			this.groupBox.Location = new System.Drawing.Point(5, 103);
			this.groupBox.Name = "groupBox";
			this.groupBox.Size = new System.Drawing.Size(140, 189);
			this.groupBox.TabIndex = 6;
			this.groupBox.TabStop = false;
			this.groupBox.Text = "Statistik";
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(15, 169);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(44, 13);
			this.label2.TabIndex = 16;
			this.label2.Text = "gesamt:";
			// 
			// labelLocalGesamt
			// 
			this.labelLocalGesamt.Location = new System.Drawing.Point(62, 169);
			this.labelLocalGesamt.Name = "labelLocalGesamt";
			this.labelLocalGesamt.Size = new System.Drawing.Size(64, 13);
			this.labelLocalGesamt.TabIndex = 15;
			this.labelLocalGesamt.Text = "1000000";
			this.labelLocalGesamt.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// label8
			// 
			this.label8.AutoSize = true;
			this.label8.Location = new System.Drawing.Point(15, 153);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(41, 13);
			this.label8.TabIndex = 14;
			this.label8.Text = "aktuell:";
			// 
			// labelLocalAktuell
			// 
			this.labelLocalAktuell.Location = new System.Drawing.Point(62, 153);
			this.labelLocalAktuell.Name = "labelLocalAktuell";
			this.labelLocalAktuell.Size = new System.Drawing.Size(64, 13);
			this.labelLocalAktuell.TabIndex = 13;
			this.labelLocalAktuell.Text = "1000";
			this.labelLocalAktuell.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// label11
			// 
			this.label11.AutoSize = true;
			this.label11.Location = new System.Drawing.Point(4, 135);
			this.label11.Name = "label11";
			this.label11.Size = new System.Drawing.Size(71, 13);
			this.label11.TabIndex = 12;
			this.label11.Text = "Kacheln lokal";
			// 
			// label9
			// 
			this.label9.AutoSize = true;
			this.label9.Location = new System.Drawing.Point(15, 113);
			this.label9.Name = "label9";
			this.label9.Size = new System.Drawing.Size(44, 13);
			this.label9.TabIndex = 11;
			this.label9.Text = "gesamt:";
			// 
			// labelCacheGesamt
			// 
			this.labelCacheGesamt.Location = new System.Drawing.Point(62, 113);
			this.labelCacheGesamt.Name = "labelCacheGesamt";
			this.labelCacheGesamt.Size = new System.Drawing.Size(64, 13);
			this.labelCacheGesamt.TabIndex = 10;
			this.labelCacheGesamt.Text = "1000000";
			this.labelCacheGesamt.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.Location = new System.Drawing.Point(15, 97);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(41, 13);
			this.label4.TabIndex = 9;
			this.label4.Text = "aktuell:";
			// 
			// labelCacheAktuell
			// 
			this.labelCacheAktuell.Location = new System.Drawing.Point(62, 97);
			this.labelCacheAktuell.Name = "labelCacheAktuell";
			this.labelCacheAktuell.Size = new System.Drawing.Size(64, 13);
			this.labelCacheAktuell.TabIndex = 8;
			this.labelCacheAktuell.Text = "1000";
			this.labelCacheAktuell.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// label5
			// 
			this.label5.AutoSize = true;
			this.label5.Location = new System.Drawing.Point(15, 57);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(44, 13);
			this.label5.TabIndex = 7;
			this.label5.Text = "gesamt:";
			// 
			// labelServerGesamt
			// 
			this.labelServerGesamt.Location = new System.Drawing.Point(62, 57);
			this.labelServerGesamt.Name = "labelServerGesamt";
			this.labelServerGesamt.Size = new System.Drawing.Size(64, 13);
			this.labelServerGesamt.TabIndex = 6;
			this.labelServerGesamt.Text = "1000000";
			this.labelServerGesamt.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// label6
			// 
			this.label6.AutoSize = true;
			this.label6.Location = new System.Drawing.Point(15, 41);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(41, 13);
			this.label6.TabIndex = 5;
			this.label6.Text = "aktuell:";
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(4, 79);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(123, 13);
			this.label3.TabIndex = 2;
			this.label3.Text = "Kacheln aus dem Cache";
			// 
			// labelServerAktuell
			// 
			this.labelServerAktuell.Location = new System.Drawing.Point(62, 41);
			this.labelServerAktuell.Name = "labelServerAktuell";
			this.labelServerAktuell.Size = new System.Drawing.Size(64, 13);
			this.labelServerAktuell.TabIndex = 1;
			this.labelServerAktuell.Text = "1000";
			this.labelServerAktuell.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(6, 23);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(103, 13);
			this.label1.TabIndex = 0;
			this.label1.Text = "Kacheln vom Server";
			// 
			// buttonHelp
			// 
			this.buttonHelp.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.buttonHelp.Location = new System.Drawing.Point(24, 68);
			this.buttonHelp.Name = "buttonHelp";
			this.buttonHelp.Size = new System.Drawing.Size(100, 23);
			this.buttonHelp.TabIndex = 5;
			this.buttonHelp.Text = "Hilfe";
			this.buttonHelp.UseVisualStyleBackColor = true;
			this.buttonHelp.Click += new System.EventHandler(this.buttonHelp_Click);
			// 
			// buttonOk
			// 
			this.buttonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOk.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.buttonOk.Location = new System.Drawing.Point(24, 10);
			this.buttonOk.Name = "buttonOk";
			this.buttonOk.Size = new System.Drawing.Size(100, 23);
			this.buttonOk.TabIndex = 2;
			this.buttonOk.Text = "OK";
			this.buttonOk.UseVisualStyleBackColor = true;
			// 
			// buttonCancel
			// 
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.buttonCancel.Location = new System.Drawing.Point(24, 39);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(100, 23);
			this.buttonCancel.TabIndex = 3;
			this.buttonCancel.Text = "Abbrechen";
			this.buttonCancel.UseVisualStyleBackColor = true;
			// 
			// splitContainerMain
			// 
			this.splitContainerMain.Dock = System.Windows.Forms.DockStyle.Fill;
			this.splitContainerMain.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
			this.splitContainerMain.IsSplitterFixed = true;
			this.splitContainerMain.Location = new System.Drawing.Point(0, 0);
			this.splitContainerMain.Name = "splitContainerMain";
			// 
			// splitContainerMain.Panel1
			// 
			this.splitContainerMain.Panel1.Controls.Add(this.splitContainerList);
			// 
			// splitContainerMain.Panel2
			// 
			this.splitContainerMain.Panel2.Controls.Add(this.groupBox1);
			this.splitContainerMain.Panel2.Controls.Add(this.groupBoxOnOffline);
			this.splitContainerMain.Panel2.Controls.Add(this.groupBox);
			this.splitContainerMain.Panel2.Controls.Add(this.buttonOk);
			this.splitContainerMain.Panel2.Controls.Add(this.buttonHelp);
			this.splitContainerMain.Panel2.Controls.Add(this.buttonCancel);
			this.splitContainerMain.Size = new System.Drawing.Size(775, 437);
			this.splitContainerMain.SplitterDistance = 620;
			this.splitContainerMain.TabIndex = 1;
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.checkBoxFollowMapsWhenPrinting);
			this.groupBox1.Controls.Add(this.numericUpDownFollowMapsTransparency);
			this.groupBox1.Controls.Add(this.label13);
			this.groupBox1.Controls.Add(this.numericUpDownFollowMapsLevel);
			this.groupBox1.Controls.Add(this.checkBoxFollowMapsNow);
			this.groupBox1.Location = new System.Drawing.Point(5, 346);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(140, 90);
			this.groupBox1.TabIndex = 9;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Zeige für EPSG:3857";
			// 
			// checkBoxFollowMapsWhenPrinting
			// 
			this.checkBoxFollowMapsWhenPrinting.AutoSize = true;
			this.checkBoxFollowMapsWhenPrinting.Enabled = false;
			this.checkBoxFollowMapsWhenPrinting.Location = new System.Drawing.Point(4, 69);
			this.checkBoxFollowMapsWhenPrinting.Name = "checkBoxFollowMapsWhenPrinting";
			this.checkBoxFollowMapsWhenPrinting.Size = new System.Drawing.Size(119, 17);
			this.checkBoxFollowMapsWhenPrinting.TabIndex = 8;
			this.checkBoxFollowMapsWhenPrinting.Text = "auch beim Drucken";
			this.checkBoxFollowMapsWhenPrinting.UseVisualStyleBackColor = true;
			// 
			// numericUpDownFollowMapsTransparency
			// 
			this.numericUpDownFollowMapsTransparency.Enabled = false;
			this.numericUpDownFollowMapsTransparency.Location = new System.Drawing.Point(94, 43);
			this.numericUpDownFollowMapsTransparency.Maximum = new decimal(new int[] {
            90,
            0,
            0,
            0});
			this.numericUpDownFollowMapsTransparency.Name = "numericUpDownFollowMapsTransparency";
			this.numericUpDownFollowMapsTransparency.Size = new System.Drawing.Size(42, 20);
			this.numericUpDownFollowMapsTransparency.TabIndex = 7;
			this.numericUpDownFollowMapsTransparency.Value = new decimal(new int[] {
            80,
            0,
            0,
            0});
			// 
			// label13
			// 
			this.label13.AutoSize = true;
			this.label13.Location = new System.Drawing.Point(6, 45);
			this.label13.Name = "label13";
			this.label13.Size = new System.Drawing.Size(82, 13);
			this.label13.TabIndex = 6;
			this.label13.Text = "mit Transparenz";
			// 
			// numericUpDownFollowMapsLevel
			// 
			this.numericUpDownFollowMapsLevel.Enabled = false;
			this.numericUpDownFollowMapsLevel.Location = new System.Drawing.Point(94, 20);
			this.numericUpDownFollowMapsLevel.Maximum = new decimal(new int[] {
            18,
            0,
            0,
            0});
			this.numericUpDownFollowMapsLevel.Minimum = new decimal(new int[] {
            4,
            0,
            0,
            0});
			this.numericUpDownFollowMapsLevel.Name = "numericUpDownFollowMapsLevel";
			this.numericUpDownFollowMapsLevel.Size = new System.Drawing.Size(42, 20);
			this.numericUpDownFollowMapsLevel.TabIndex = 3;
			this.numericUpDownFollowMapsLevel.Value = new decimal(new int[] {
            16,
            0,
            0,
            0});
			// 
			// checkBoxFollowMapsNow
			// 
			this.checkBoxFollowMapsNow.AutoSize = true;
			this.checkBoxFollowMapsNow.Location = new System.Drawing.Point(4, 21);
			this.checkBoxFollowMapsNow.Name = "checkBoxFollowMapsNow";
			this.checkBoxFollowMapsNow.Size = new System.Drawing.Size(85, 17);
			this.checkBoxFollowMapsNow.TabIndex = 2;
			this.checkBoxFollowMapsNow.Text = "Cache Stufe";
			this.checkBoxFollowMapsNow.UseVisualStyleBackColor = true;
			this.checkBoxFollowMapsNow.CheckedChanged += new System.EventHandler(this.checkBoxFollowMapsNow_CheckedChanged);
			// 
			// groupBoxOnOffline
			// 
			this.groupBoxOnOffline.Controls.Add(this.radioButtonOffline);
			this.groupBoxOnOffline.Controls.Add(this.radioButtonOnline);
			this.groupBoxOnOffline.Location = new System.Drawing.Point(5, 298);
			this.groupBoxOnOffline.Name = "groupBoxOnOffline";
			this.groupBoxOnOffline.Size = new System.Drawing.Size(140, 42);
			this.groupBoxOnOffline.TabIndex = 7;
			this.groupBoxOnOffline.TabStop = false;
			this.groupBoxOnOffline.Text = "Arbeite";
			// 
			// radioButtonOffline
			// 
			this.radioButtonOffline.AutoSize = true;
			this.radioButtonOffline.Location = new System.Drawing.Point(70, 17);
			this.radioButtonOffline.Name = "radioButtonOffline";
			this.radioButtonOffline.Size = new System.Drawing.Size(55, 17);
			this.radioButtonOffline.TabIndex = 1;
			this.radioButtonOffline.Text = "O&ffline";
			this.radioButtonOffline.UseVisualStyleBackColor = true;
			this.radioButtonOffline.CheckedChanged += new System.EventHandler(this.radioButtonOffline_CheckedChanged);
			// 
			// radioButtonOnline
			// 
			this.radioButtonOnline.AutoSize = true;
			this.radioButtonOnline.Checked = true;
			this.radioButtonOnline.Location = new System.Drawing.Point(9, 17);
			this.radioButtonOnline.Name = "radioButtonOnline";
			this.radioButtonOnline.Size = new System.Drawing.Size(55, 17);
			this.radioButtonOnline.TabIndex = 0;
			this.radioButtonOnline.TabStop = true;
			this.radioButtonOnline.Text = "&Online";
			this.radioButtonOnline.UseVisualStyleBackColor = true;
			this.radioButtonOnline.CheckedChanged += new System.EventHandler(this.radioButtonOnline_CheckedChanged);
			// 
			// TileServerDlgParameters
			// 
			this.AcceptButton = this.buttonOk;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(775, 437);
			this.Controls.Add(this.splitContainerMain);
			this.HelpButton = true;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(520, 475);
			this.Name = "TileServerDlgParameters";
			this.Text = "TileServerDlgParameters";
			this.HelpButtonClicked += new System.ComponentModel.CancelEventHandler(this.TileServerDlgParameters_HelpButtonClicked);
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.TileServerDlgParameters_FormClosing);
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.TileServerDlgParameters_FormClosed);
			this.Load += new System.EventHandler(this.TileServerDlgParameters_Load);
			this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.TileServerDlgParameters_HelpRequested);
			this.splitContainerList.Panel1.ResumeLayout(false);
			this.splitContainerList.Panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.splitContainerList)).EndInit();
			this.splitContainerList.ResumeLayout(false);
			this.splitContainerLists.Panel1.ResumeLayout(false);
			this.splitContainerLists.Panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.splitContainerLists)).EndInit();
			this.splitContainerLists.ResumeLayout(false);
			this.groupBox.ResumeLayout(false);
			this.groupBox.PerformLayout();
			this.splitContainerMain.Panel1.ResumeLayout(false);
			this.splitContainerMain.Panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.splitContainerMain)).EndInit();
			this.splitContainerMain.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownFollowMapsTransparency)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownFollowMapsLevel)).EndInit();
            this.groupBoxOnOffline.ResumeLayout(false);
            this.groupBoxOnOffline.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion
	}
}
