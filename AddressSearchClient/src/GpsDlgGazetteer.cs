/*
 * Runs a German-language address search dialog that finds cities, and then streets near a chosen
 * city, through GazetteerSearch, and lists the hits in two list views with duplicates removed. The
 * street tab is taken out of the tab control while there is no single city selection and put back
 * once there is, because a street search reads the selected city row. Double-clicking a hit,
 * pressing the show button or getting exactly one hit centers the map editor of the element server
 * on it. The zoom scale for this comes from the options tab. Both scale texts are read from the
 * registry entry when the dialog loads and written back when it closes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using SoldeVex.CaltaZo;
using SoldeVex.Mathematics;

namespace AddressSearchClient
{
  public class GpsDlgGazetteer : System.Windows.Forms.Form
  {
    private Label labelName;
    private TextBox textBoxName;
    private Button buttonSearch;
    private ListView listViewCity;
    private Button buttonCenterTo;
    private Button buttonCancel;
    private ColumnHeader columnCity;
    private ColumnHeader columnLongitude;
    private ColumnHeader columnLatitude;
    private Button buttonFuzzySearch;
    private TabControl tabControl;
    private TabPage tabPageCity;
    private TabPage tabPageStreet;
    private ListView listViewStreet;
    private ColumnHeader columnStreetname;
    private ColumnHeader columnStreetLongitude;
    private ColumnHeader columnStreetLatitude;
    private ColumnHeader columnDistance;
    private TabPage tabPageOptions;
    private TextBox textBoxScaleStreet;
    private Label labelScaleStreet;
    private TextBox textBoxScaleCity;
    private Label labelScaleCity;

    /// <summary>
    /// Registry value names are built from these as Gazetteer\Scale\City and
    /// Gazetteer\Scale\Street.
    /// </summary>
    private const string cs_dialogName = @"Gazetteer\";
    private const string cs_scale = cs_dialogName + @"Scale\";
    private const string cs_city = "City";
    private const string cs_street = "Street";

    private IGpsElementServer m_gpsElementServer = null;
    private SoldeVex.Windows.Utilities.RegistryEntry m_registryEntry;
    /// <summary>
    /// Page count right after InitializeComponent (three pages). EnableControls compares against it
    /// to tell whether the street tab is currently present.
    /// </summary>
    private int m_tabPageCountOnStartup;
    /// <summary>
    /// Designer defaults for the two scales (25000 and 5000). They are used when a registry value
    /// is missing or a scale box holds text that is not a number.
    /// </summary>
    private int m_scaleCityOnStartup;
    private int m_scaleStreetOnStartup;
    private Label labelScaleStreetUse;
    private Label labelScaleCityUse;

    public GpsDlgGazetteer( IGpsElementServer gpsElementServer )
    {
      this.InitializeComponent();

      // This must be read before EnableControls runs, since that call may remove the street page.
      m_tabPageCountOnStartup = tabControl.TabPages.Count;
      m_scaleCityOnStartup = Convert.ToInt32(textBoxScaleCity.Text);
      m_scaleStreetOnStartup = Convert.ToInt32(textBoxScaleStreet.Text);

      m_gpsElementServer = gpsElementServer;
      m_registryEntry = m_gpsElementServer.GpsRegistryEntry;

      // Index 0 is the city page, so the label starts out naming "Ort/Stadt".
      LabelTextFromTabPage(0);

      textBoxName.HideSelection = false;
      // No city is selected yet, so this removes the street page and the dialog opens with two
      // tabs.
      EnableControls();
    }

    // add a city with it's coordinates to the table
    private void buttonSearch_Click(object sender, EventArgs e)
    {
      // Any tab other than the street page, including options, runs a city search.
      bool     isTabPageCity = tabControl.SelectedTab != tabPageStreet;  // true => search for city, false => search for street
      IGpsDataEditor gpsDataEditor = m_gpsElementServer.IGpsDataEditor;
      GazetteerSearch gazetteerSearch;
      string   name = textBoxName.Text;
      System.Windows.Forms.Cursor.Current = Cursors.WaitCursor;
      ListView listView = this.listViewCity;

      gazetteerSearch = new GazetteerSearch ();
      if (isTabPageCity)
        gazetteerSearch.searchCoordinateToCityName(name);
      else
      { // street -> search for street center
        // Street search reads the single selected city row, which EnableControls ties to the
        // street tab being present.
        Location     loc = listViewCity.SelectedItems[0].Tag as Location;
        GpsPoint gpsPoint = gpsDataEditor.GpsPoint(loc.Longitude, loc.Latitude);
        // The map is centered on the city first so that GpsCurrentExtent below describes the view
        // around it.
        gpsDataEditor.GpsCenter = new Coordinates(gpsPoint.Y, gpsPoint.X);
        GpsRectangle gpsExtent = gpsDataEditor.GpsCurrentExtent;
        // Search radius string: the mean of extent height and width, divided by 6.34e+06 and
        // scaled by Transformation.RHO, to 7 decimals. E.g. a 2000 by 4000 extent gives 3000 /
        // 6.34e+06 ≈ 0.000473 before scaling.
        string dist = GpsUtilities.ToDecimal((gpsExtent.Height + gpsExtent.Width)/2.0/6.34e+06*Transformation.RHO, 7);

        gazetteerSearch.searchCoordinateToStreetName(name, GpsUtilities.ToDecimal(loc.Longitude, 7), GpsUtilities.ToDecimal(loc.Latitude, 7), dist);

        listView = this.listViewStreet;
      }
      System.Windows.Forms.Cursor.Current = Cursors.Default;

      List<Location> locationList = gazetteerSearch.LocationList;
      m_gpsElementServer.SetStatusBarText("Results for search of '" + name + "' - Number of places found: " + locationList.Count.ToString());

      // Only the target list is cleared, so the city results and their selection survive a street
      // search.
      listView.Items.Clear();

      // The number of decimals for the shown coordinates and for the duplicate key: 1 on the city
      // tab, 2 on the street tab.
      int                 doubleDigits = isTabPageCity ? 1 : 2;
      Hashtable hashtableNameCoordinate = new Hashtable();
      GpsPoint          destinationGpsPoint = null;
      if (!isTabPageCity)
      {
        Location destinationLocation = listViewCity.SelectedItems[0].Tag as Location;
        destinationGpsPoint = gpsDataEditor.GpsPoint(destinationLocation.Longitude, destinationLocation.Latitude);
      }
      foreach(Location location in locationList)
      {
        string longitude = GpsUtilities.ToDecimal(location.Longitude, doubleDigits);
        string latitude = GpsUtilities.ToDecimal(location.Latitude, doubleDigits);
        // The key is the lower-cased name plus the rounded coordinates. So two hits with the same
        // name whose coordinates render the same at this precision become one row.
        string key = location.Name.ToLower() + " " + longitude + " " + latitude;

        if (hashtableNameCoordinate[key] == null)
        {
          ListViewItem item = new ListViewItem(location.Name);
          item.SubItems.Add(new ListViewItem.ListViewSubItem(item, longitude));
          item.SubItems.Add(new ListViewItem.ListViewSubItem(item, latitude));
          if (!isTabPageCity)
          {
            GpsPoint newGpsPoint = gpsDataEditor.GpsPoint(location.Longitude, location.Latitude);
            // The distance to the selected city is divided by 1000 and shown with one decimal in
            // the km column.
            double distance = GpsUtilities.Distance(newGpsPoint.Y, newGpsPoint.X, destinationGpsPoint.Y, destinationGpsPoint.X) / 1000;
            item.SubItems.Add(new ListViewItem.ListViewSubItem(item, GpsUtilities.ToDecimal(distance, 1)));
          }
          item.Tag = location;
          listView.Items.Add(item);
          // Only the presence of the key matters; the stored value is just a non-null marker.
          hashtableNameCoordinate[key] = "km";
        }
      }
      if (listView.Items.Count > 0)
      {
        // A single hit is centered on the map at once, without a double-click.
        if (listView.Items.Count == 1)
          UpdateBackgroundRequest(listView.Items[0].Tag as Location);
        listView.Items[0].Selected = true;
      }

      // Refreshes whether the street tab should be shown, based on the new city selection.
      if (isTabPageCity)
        this.EnableControls();
    }

    // add a city with it's coordinates to the table
    private void buttonFuzzySearch_Click(object sender, EventArgs e)
    {
      bool     isTabPageCity = tabControl.SelectedTab != tabPageStreet;  // true => search for city, false => search for street
      IGpsDataEditor gpsDataEditor = m_gpsElementServer.IGpsDataEditor;
      GazetteerSearch gazetteerSearch;
      string   name = textBoxName.Text;
      System.Windows.Forms.Cursor.Current = Cursors.WaitCursor;
      ListView listView = this.listViewCity;

      gazetteerSearch = new GazetteerSearch ();
      if (isTabPageCity)
        gazetteerSearch.searchCoordinateToCityNameSoundex(name);
      else
      { // street -> search for street center
        Location     loc = listViewCity.SelectedItems[0].Tag as Location;
        GpsPoint gpsPoint = gpsDataEditor.GpsPoint(loc.Longitude, loc.Latitude);
        gpsDataEditor.GpsCenter = new Coordinates(gpsPoint.Y, gpsPoint.X);
        GpsRectangle gpsExtent = gpsDataEditor.GpsCurrentExtent;
        string dist = GpsUtilities.ToDecimal((gpsExtent.Height + gpsExtent.Width)/2.0/6.34e+06*Transformation.RHO, 7);

        gazetteerSearch.searchCoordinateToStreetNameSoundex(name, GpsUtilities.ToDecimal(loc.Longitude, 7), GpsUtilities.ToDecimal(loc.Latitude, 7), dist);
        listView = this.listViewStreet;
      }
      System.Windows.Forms.Cursor.Current = Cursors.Default;

      List<Location> locationList = gazetteerSearch.LocationList;
      m_gpsElementServer.SetStatusBarText("Results for search of '" + name + "' - Number of places found: " + locationList.Count.ToString());
      GpsPoint destinationGpsPoint = null;
      if (!isTabPageCity)
      { // search for streets at the selected coordinates
        Location destinationLocation = listViewCity.SelectedItems[0].Tag as Location;
        destinationGpsPoint = gpsDataEditor.GpsPoint(destinationLocation.Longitude, destinationLocation.Latitude);
      }

      listView.Items.Clear();
      int                 doubleDigits = isTabPageCity ? 1 : 2;
      Hashtable hashtableNameCoordinate = new Hashtable();
      foreach(Location location in locationList)
      {
        string longitude = GpsUtilities.ToDecimal(location.Longitude, doubleDigits);
        string latitude = GpsUtilities.ToDecimal(location.Latitude, doubleDigits);
        string key = location.Name.ToLower() + " " + longitude + " " + latitude;

        if(hashtableNameCoordinate[key] == null)
        {
          ListViewItem item = new ListViewItem(location.Name);
          item.SubItems.Add(new ListViewItem.ListViewSubItem(item, longitude));
          item.SubItems.Add(new ListViewItem.ListViewSubItem(item, latitude));
          if (!isTabPageCity)
          {
            GpsPoint newGpsPoint = gpsDataEditor.GpsPoint(location.Longitude, location.Latitude);
            double distance = GpsUtilities.Distance(newGpsPoint.Y, newGpsPoint.X, destinationGpsPoint.Y, destinationGpsPoint.X) / 1000;
            item.SubItems.Add(new ListViewItem.ListViewSubItem(item, GpsUtilities.ToDecimal(distance, 1)));
          }
          item.Tag = location;
          item.Selected = true;
          // A case-insensitive exact name match is inserted at the top, so it becomes the row
          // selected below. A later exact match lands above an earlier one.
          if (location.Name.ToLower().Equals(name.ToLower()))
          {
            listView.Items.Insert(0, item);
            // Gives the list focus so the promoted row's selection is visible.
            listView.Select();
          }
          else
          {
            listView.Items.Add(item);
          }
          hashtableNameCoordinate[key] = "km";
        }
      }

      if (listView.Items.Count > 0)
      {
        if (listView.Items.Count == 1)
          UpdateBackgroundRequest(listView.Items[0].Tag as Location);
        listView.Items[0].Selected = true;
      }

      if (isTabPageCity)
        this.EnableControls();
    }

    private IContainer components = null;

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing && (components != null) )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

    /// <summary>
    /// Designer layout. AcceptButton makes Enter run the exact search, and the German captions feed
    /// the label text built in LabelTextFromTabPage.
    /// </summary>
    private void InitializeComponent()
    {
      this.labelName = new System.Windows.Forms.Label();
      this.textBoxName = new System.Windows.Forms.TextBox();
      this.buttonSearch = new System.Windows.Forms.Button();
      this.listViewCity = new System.Windows.Forms.ListView();
      this.columnCity = new System.Windows.Forms.ColumnHeader();
      this.columnLongitude = new System.Windows.Forms.ColumnHeader();
      this.columnLatitude = new System.Windows.Forms.ColumnHeader();
      this.buttonCenterTo = new System.Windows.Forms.Button();
      this.buttonCancel = new System.Windows.Forms.Button();
      this.buttonFuzzySearch = new System.Windows.Forms.Button();
      this.tabControl = new System.Windows.Forms.TabControl();
      this.tabPageCity = new System.Windows.Forms.TabPage();
      this.tabPageStreet = new System.Windows.Forms.TabPage();
      this.listViewStreet = new System.Windows.Forms.ListView();
      this.columnStreetname = new System.Windows.Forms.ColumnHeader();
      this.columnStreetLongitude = new System.Windows.Forms.ColumnHeader();
      this.columnStreetLatitude = new System.Windows.Forms.ColumnHeader();
      this.columnDistance = new System.Windows.Forms.ColumnHeader();
      this.tabPageOptions = new System.Windows.Forms.TabPage();
      this.labelScaleCity = new System.Windows.Forms.Label();
      this.textBoxScaleCity = new System.Windows.Forms.TextBox();
      this.textBoxScaleStreet = new System.Windows.Forms.TextBox();
      this.labelScaleStreet = new System.Windows.Forms.Label();
      this.labelScaleCityUse = new System.Windows.Forms.Label();
      this.labelScaleStreetUse = new System.Windows.Forms.Label();
      this.tabControl.SuspendLayout();
      this.tabPageCity.SuspendLayout();
      this.tabPageStreet.SuspendLayout();
      this.tabPageOptions.SuspendLayout();
      this.SuspendLayout();
      // 
      // labelName
      // 
      this.labelName.Location = new System.Drawing.Point(4, 9);
      this.labelName.Name = "labelName";
      this.labelName.Size = new System.Drawing.Size(100, 13);
      this.labelName.TabIndex = 0;
      this.labelName.Text = "...";
      this.labelName.TextAlign = System.Drawing.ContentAlignment.TopRight;
      // 
      // textBoxName
      // 
      this.textBoxName.Location = new System.Drawing.Point(110, 6);
      this.textBoxName.MaxLength = 100;
      this.textBoxName.Name = "textBoxName";
      this.textBoxName.Size = new System.Drawing.Size(286, 20);
      this.textBoxName.TabIndex = 1;
      this.textBoxName.Enter += new System.EventHandler(textBoxName_Enter);
      // 
      // buttonSearch
      // 
      this.buttonSearch.Location = new System.Drawing.Point(4, 32);
      this.buttonSearch.Name = "buttonSearch";
      this.buttonSearch.Size = new System.Drawing.Size(88, 23);
      this.buttonSearch.TabIndex = 2;
      this.buttonSearch.Text = "&Suchen";
      this.buttonSearch.UseVisualStyleBackColor = true;
      this.buttonSearch.Click += new System.EventHandler(this.buttonSearch_Click);
      // 
      // listView
      // 
      this.listViewCity.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnCity,
            this.columnLongitude,
            this.columnLatitude});
      this.listViewCity.FullRowSelect = true;
      this.listViewCity.GridLines = true;
      this.listViewCity.HideSelection = false;
      this.listViewCity.Location = new System.Drawing.Point(3, 6);
      this.listViewCity.MultiSelect = false;
      this.listViewCity.Name = "listViewCity";
      this.listViewCity.Size = new System.Drawing.Size(378, 247);
      this.listViewCity.TabIndex = 3;
      this.listViewCity.UseCompatibleStateImageBehavior = false;
      this.listViewCity.View = System.Windows.Forms.View.Details;
      this.listViewCity.SelectedIndexChanged += new System.EventHandler(this.listView_SelectedIndexChanged);
      this.listViewCity.DoubleClick += new System.EventHandler(this.listView_DoubleClick);
      // 
      // columnCity
      // 
      this.columnCity.Text = "Stadt";
      this.columnCity.Width = 234;
      // 
      // columnLongitude
      // 
      this.columnLongitude.Text = "Länge °";
      this.columnLongitude.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
      // 
      // columnLatitude
      // 
      this.columnLatitude.Text = "Breite °";
      this.columnLatitude.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
      // 
      // buttonCenterTo
      // 
      this.buttonCenterTo.Location = new System.Drawing.Point(214, 32);
      this.buttonCenterTo.Name = "buttonCenterTo";
      this.buttonCenterTo.Size = new System.Drawing.Size(88, 23);
      this.buttonCenterTo.TabIndex = 4;
      this.buttonCenterTo.Text = "&Anzeigen";
      this.buttonCenterTo.UseVisualStyleBackColor = true;
      this.buttonCenterTo.Click += new System.EventHandler(this.buttonCenterTo_Click);
      // 
      // buttonCancel
      // 
      this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.buttonCancel.Location = new System.Drawing.Point(308, 32);
      this.buttonCancel.Name = "buttonCancel";
      this.buttonCancel.Size = new System.Drawing.Size(88, 23);
      this.buttonCancel.TabIndex = 6;
      this.buttonCancel.Text = "Schließen";
      this.buttonCancel.UseVisualStyleBackColor = true;
      this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
      // 
      // buttonFuzzySearch
      // 
      this.buttonFuzzySearch.Location = new System.Drawing.Point(98, 32);
      this.buttonFuzzySearch.Name = "buttonFuzzySearch";
      this.buttonFuzzySearch.Size = new System.Drawing.Size(110, 23);
      this.buttonFuzzySearch.TabIndex = 5;
      this.buttonFuzzySearch.Text = "&Unscharfe Suche";
      this.buttonFuzzySearch.UseVisualStyleBackColor = true;
      this.buttonFuzzySearch.Click += new System.EventHandler(this.buttonFuzzySearch_Click);
      // 
      // tabControl
      // 
      this.tabControl.Controls.Add(this.tabPageCity);
      this.tabControl.Controls.Add(this.tabPageStreet);
      this.tabControl.Controls.Add(this.tabPageOptions);
      this.tabControl.Location = new System.Drawing.Point(4, 61);
      this.tabControl.Name = "tabControl";
      this.tabControl.SelectedIndex = 0;
      this.tabControl.Size = new System.Drawing.Size(392, 281);
      this.tabControl.TabIndex = 7;
      this.tabControl.SelectedIndexChanged += new System.EventHandler(this.tabControl_SelectedIndexChanged);
      // 
      // tabPageCity
      // 
      this.tabPageCity.Controls.Add(this.listViewCity);
      this.tabPageCity.Location = new System.Drawing.Point(4, 22);
      this.tabPageCity.Name = "tabPageCity";
      this.tabPageCity.Padding = new System.Windows.Forms.Padding(3);
      this.tabPageCity.Size = new System.Drawing.Size(384, 255);
      this.tabPageCity.TabIndex = 0;
      this.tabPageCity.Text = "Ort/Stadt";
      this.tabPageCity.UseVisualStyleBackColor = true;
      // 
      // tabPageStreet
      // 
      this.tabPageStreet.Controls.Add(this.listViewStreet);
      this.tabPageStreet.Location = new System.Drawing.Point(4, 22);
      this.tabPageStreet.Name = "tabPageStreet";
      this.tabPageStreet.Padding = new System.Windows.Forms.Padding(3);
      this.tabPageStreet.Size = new System.Drawing.Size(384, 255);
      this.tabPageStreet.TabIndex = 1;
      this.tabPageStreet.Text = "Straße";
      this.tabPageStreet.UseVisualStyleBackColor = true;
      // 
      // listViewStreet
      // 
      this.listViewStreet.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnStreetname,
            this.columnStreetLongitude,
            this.columnStreetLatitude,
            this.columnDistance});
      this.listViewStreet.FullRowSelect = true;
      this.listViewStreet.GridLines = true;
      this.listViewStreet.HideSelection = false;
      this.listViewStreet.Location = new System.Drawing.Point(3, 4);
      this.listViewStreet.MultiSelect = false;
      this.listViewStreet.Name = "listViewStreet";
      this.listViewStreet.Size = new System.Drawing.Size(378, 247);
      this.listViewStreet.TabIndex = 4;
      this.listViewStreet.UseCompatibleStateImageBehavior = false;
      this.listViewStreet.View = System.Windows.Forms.View.Details;
      this.listViewStreet.SelectedIndexChanged += new System.EventHandler(this.listViewStreet_SelectedIndexChanged);
      this.listViewStreet.DoubleClick += new System.EventHandler(this.listViewStreet_DoubleClick);
      // 
      // columnStreetname
      // 
      this.columnStreetname.Text = "Straßenname";
      this.columnStreetname.Width = 214;
      // 
      // columnStreetLongitude
      // 
      this.columnStreetLongitude.Text = "Länge °";
      this.columnStreetLongitude.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
      this.columnStreetLongitude.Width = 55;
      // 
      // columnStreetLatitude
      // 
      this.columnStreetLatitude.Text = "Breite °";
      this.columnStreetLatitude.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
      this.columnStreetLatitude.Width = 55;
      // 
      // columnDistance
      // 
      this.columnDistance.Text = "km";
      this.columnDistance.Width = 30;
      // 
      // tabPageOptions
      // 
      this.tabPageOptions.Controls.Add(this.labelScaleStreetUse);
      this.tabPageOptions.Controls.Add(this.labelScaleCityUse);
      this.tabPageOptions.Controls.Add(this.textBoxScaleStreet);
      this.tabPageOptions.Controls.Add(this.labelScaleStreet);
      this.tabPageOptions.Controls.Add(this.textBoxScaleCity);
      this.tabPageOptions.Controls.Add(this.labelScaleCity);
      this.tabPageOptions.Location = new System.Drawing.Point(4, 22);
      this.tabPageOptions.Name = "tabPageOptions";
      this.tabPageOptions.Padding = new System.Windows.Forms.Padding(3);
      this.tabPageOptions.Size = new System.Drawing.Size(384, 255);
      this.tabPageOptions.TabIndex = 2;
      this.tabPageOptions.Text = "Optionen";
      this.tabPageOptions.UseVisualStyleBackColor = true;
      // 
      // labelScaleCity
      // 
      this.labelScaleCity.AutoSize = true;
      this.labelScaleCity.Location = new System.Drawing.Point(16, 19);
      this.labelScaleCity.Name = "labelScaleCity";
      this.labelScaleCity.Size = new System.Drawing.Size(63, 13);
      this.labelScaleCity.TabIndex = 0;
      this.labelScaleCity.Text = "Maßstab 1 :";
      // 
      // textBoxScaleCity
      // 
      this.textBoxScaleCity.HideSelection = false;
      this.textBoxScaleCity.Location = new System.Drawing.Point(82, 16);
      this.textBoxScaleCity.MaxLength = 6;
      this.textBoxScaleCity.Name = "textBoxScaleCity";
      this.textBoxScaleCity.Size = new System.Drawing.Size(54, 20);
      this.textBoxScaleCity.TabIndex = 1;
      this.textBoxScaleCity.Text = "25000";
      this.textBoxScaleCity.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
      // 
      // textBoxScaleStreet
      // 
      this.textBoxScaleStreet.HideSelection = false;
      this.textBoxScaleStreet.Location = new System.Drawing.Point(82, 42);
      this.textBoxScaleStreet.MaxLength = 5;
      this.textBoxScaleStreet.Name = "textBoxScaleStreet";
      this.textBoxScaleStreet.Size = new System.Drawing.Size(54, 20);
      this.textBoxScaleStreet.TabIndex = 3;
      this.textBoxScaleStreet.Text = "5000";
      this.textBoxScaleStreet.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
      // 
      // labelScaleStreet
      // 
      this.labelScaleStreet.AutoSize = true;
      this.labelScaleStreet.Location = new System.Drawing.Point(16, 45);
      this.labelScaleStreet.Name = "labelScaleStreet";
      this.labelScaleStreet.Size = new System.Drawing.Size(63, 13);
      this.labelScaleStreet.TabIndex = 2;
      this.labelScaleStreet.Text = "Maßstab 1 :";
      // 
      // labelScaleCityUse
      // 
      this.labelScaleCityUse.AutoSize = true;
      this.labelScaleCityUse.Location = new System.Drawing.Point(142, 19);
      this.labelScaleCityUse.Name = "labelScaleCityUse";
      this.labelScaleCityUse.Size = new System.Drawing.Size(87, 13);
      this.labelScaleCityUse.TabIndex = 4;
      this.labelScaleCityUse.Text = "für die Ortssuche";
      // 
      // labelScaleStreetUse
      // 
      this.labelScaleStreetUse.AutoSize = true;
      this.labelScaleStreetUse.Location = new System.Drawing.Point(142, 45);
      this.labelScaleStreetUse.Name = "labelScaleStreetUse";
      this.labelScaleStreetUse.Size = new System.Drawing.Size(151, 13);
      this.labelScaleStreetUse.TabIndex = 5;
      this.labelScaleStreetUse.Text = "für die Zentrierung auf Straßen";
      // 
      // GpsDlgGazetteer
      // 
      this.AcceptButton = this.buttonSearch;
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(400, 346);
      this.Controls.Add(this.tabControl);
      this.Controls.Add(this.buttonFuzzySearch);
      this.Controls.Add(this.buttonCancel);
      this.Controls.Add(this.buttonCenterTo);
      this.Controls.Add(this.buttonSearch);
      this.Controls.Add(this.textBoxName);
      this.Controls.Add(this.labelName);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "GpsDlgGazetteer";
      this.ShowIcon = false;
      this.ShowInTaskbar = false;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      this.Text = "Adresssuche";
      this.Load += new System.EventHandler(this.GpsDlgGazetteer_Load);
      this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.GpsDlgGazetteer_FormClosed);
      this.tabControl.ResumeLayout(false);
      this.tabPageCity.ResumeLayout(false);
      this.tabPageStreet.ResumeLayout(false);
      this.tabPageOptions.ResumeLayout(false);
      this.tabPageOptions.PerformLayout();
      this.ResumeLayout(false);
      this.PerformLayout();

    }

    /// <summary>
    /// Registry values override the designer texts, with the values captured in the constructor as
    /// defaults when a key is absent.
    /// </summary>
    private void GpsDlgGazetteer_Load(object sender, EventArgs e)
    {
      textBoxScaleCity.Text = m_registryEntry.GetValue(cs_scale + cs_city, m_scaleCityOnStartup.ToString());
      textBoxScaleStreet.Text = m_registryEntry.GetValue(cs_scale + cs_street, m_scaleStreetOnStartup.ToString());
    }

    /// <summary>
    /// Centers the editor on the location, sets the scale for the current tab, then refreshes the
    /// background and redraws, in that order.
    /// </summary>
    private void UpdateBackgroundRequest(Location location)
    {
      IGpsDataEditor gpsDataEditor = m_gpsElementServer.IGpsDataEditor;
      // Without a data editor nothing happens, not even the status text.
      if (gpsDataEditor != null)
      {
        m_gpsElementServer.SetStatusBarText("Results for search of '" + location.Name + "' - Refresh of Background requested! Please wait ...");
        gpsDataEditor.GpsCenterAt(location.Longitude, location.Latitude);
        int  scale;
        // The city scale applies on every tab except the street tab. If the box does not parse as
        // an int, the startup value is used instead.
        if (tabControl.SelectedTab != tabPageStreet)
        { // search for city -> search in city rectangle
          if (!int.TryParse(textBoxScaleCity.Text, out scale))
            scale = m_scaleCityOnStartup;
        }
        else
        { // search for street -> center street
          if (!int.TryParse(textBoxScaleStreet.Text, out scale))
            scale = m_scaleStreetOnStartup;
        }
        gpsDataEditor.GpsScaleNumber = scale;

        gpsDataEditor.GpsRefreshBackground();
        gpsDataEditor.GpsRedraw();
      }
    }

    // center selected city
    private void listView_DoubleClick(object sender, EventArgs e)
    {
      // Shared by the city list and buttonCenterTo_Click, which passes listViewCity directly.
      ListView listView = sender as ListView;
      if (listView.SelectedItems != null && listView.SelectedItems.Count == 1)
        UpdateBackgroundRequest(listView.SelectedItems[0].Tag as Location);
    }

    // center selected street for radius -> zoom to street
    private void listViewStreet_DoubleClick(object sender, EventArgs e)
    {
      ListView listView = sender as ListView;
      if (listView.SelectedItems.Count == 1)
        UpdateBackgroundRequest(listView.SelectedItems[0].Tag as Location);
    }

    // center picture to selected location
    private void buttonCenterTo_Click(object sender, EventArgs e)
    {
      // Unlike the search handlers, this tests the index. So the options tab takes the street
      // branch and acts only when a street row is selected.
      bool     isTabPageCity = tabControl.SelectedIndex == 0;  // true => search for city, false => search for street
      if (isTabPageCity)
        listView_DoubleClick(listViewCity, null);
      else if (listViewStreet.SelectedItems != null && listViewStreet.SelectedItems.Count == 1)
        UpdateBackgroundRequest(listViewStreet.SelectedItems[0].Tag as Location);
    }

    private void buttonCancel_Click(object sender, EventArgs e)
    {
      this.Close();
    }

    private void tabControl_SelectedIndexChanged(object sender, EventArgs e)
    {
      LabelTextFromTabPage(tabControl.SelectedIndex);
    }

    private void LabelTextFromTabPage(int index)
    {
      // Builds e.g. "&Name d. Straße:". The ampersand marks an access key.
      labelName.Text = "&Name d. " + tabControl.TabPages[index].Text + ":";
    }

    private void EnableControls()
    {
      // The street tab is shown only when exactly one city row is selected.
      bool vis = listViewCity.SelectedItems != null &&
                 listViewCity.SelectedItems.Count == 1;
      // Removing or inserting at index 1 keeps the street page between the city and options pages.
      // Each branch fires only when the page count shows the opposite state, so repeated calls do
      // not remove or add twice.
      if (tabControl.TabPages.Count == m_tabPageCountOnStartup && !vis)
        tabControl.TabPages.RemoveAt(1);
      else if (tabControl.TabPages.Count == m_tabPageCountOnStartup - 1 && vis)
        tabControl.TabPages.Insert(1, this.tabPageStreet);
    }

    private void listView_SelectedIndexChanged(object sender, EventArgs e)
    {
      ListView listView = sender as ListView;
      if (listView.SelectedItems != null && listView.SelectedItems.Count > 0)
        textBoxName.Text = listView.SelectedItems[0].Text;
      // A change of city selection adds or removes the street tab right away.
      this.EnableControls();
    }

    private void listViewStreet_SelectedIndexChanged(object sender, EventArgs e)
    {
      ListView listView = sender as ListView;
      if (listView.SelectedItems != null && listView.SelectedItems.Count > 0)
        textBoxName.Text = listView.SelectedItems[0].Text;
    }

    private void GpsDlgGazetteer_FormClosed(object sender, FormClosedEventArgs e)
    {
      // The texts are stored as typed, even if they are not numbers. UpdateBackgroundRequest falls
      // back to the startup scale when it reads such a value.
      m_registryEntry.SetValue(cs_scale + cs_city, textBoxScaleCity.Text);
      m_registryEntry.SetValue(cs_scale + cs_street, textBoxScaleStreet.Text);
    }

    private void textBoxName_Enter(object sender, EventArgs e)
    {
      // Selecting all on entry lets a new search term replace the name copied in from a list
      // selection.
      textBoxName.SelectAll();
    }
  }
}
