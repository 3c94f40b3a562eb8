/*
 * Looks up place and street coordinates in the PostGIS tables planet_osm_point and planet_osm_line
 * over ODBC, and keeps the latest hits as Location objects. The constructor opens one connection
 * from a DSN read through the registry helper. Each search method builds its SQL, binds the name
 * to the single '?' placeholder, and on success replaces the contents of the shared m_locations
 * list with the rows read. Callers construct the class, run a search, check its bool result, read
 * LocationList, and finally call Dispose to close the connection. Errors raised inside a search's
 * try block are logged and returned as false.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Data.Odbc;
using SoldeVex.Utilities;
using SoldeVex.Windows.Utilities;

namespace AddressSearchClient
{
    class GazetteerSearch : IDisposable
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        #region variables
        /// <summary>
        /// Single connection shared by all searches. It stays null if no DSN was obtained, and
        /// Dispose sets it back to null.
        /// </summary>
        private OdbcConnection m_dbconn = null;
        /// <summary>
        /// Results of the latest query. Every search clears and refills this same instance instead
        /// of creating a new list.
        /// </summary>
        private List<Location> m_locations = new List<Location>();

        private static string s_applicationName = "CaltaZo";
        /// <summary>
        /// Registry access for the application key named by s_applicationName. Only the constructor
        /// reads from it.
        /// </summary>
        private RegistryEntry m_regApplEntry = new RegistryEntry(s_applicationName);
        #endregion

        #region properties
        /// <summary>
        /// Returns the live list, not a copy, so a reference kept by a caller changes on the next
        /// search.
        /// </summary>
        public List<Location> LocationList
        {
            get { return this.m_locations; }
        }
        #endregion

        #region constructor
        public GazetteerSearch()
        {
            // Errors while reading the DSN or opening the connection are only logged, so
            // construction does not fail here. A failed Open leaves a connection object that is
            // not open, and later searches then fail and return false.
            try
            {
                // databasepath
                string dbdsn = m_regApplEntry.GetValue("OSM\\osm_dns", "dsn=postgres_osm");

                // A null or empty DSN leaves m_dbconn null. Searches then hit a null reference
                // inside their try block and return false.
                if (dbdsn != null && !dbdsn.Equals(""))
                    this.m_dbconn = new OdbcConnection(dbdsn);

                if (this.m_dbconn != null)
                    this.m_dbconn.Open();
            }
            catch (Exception ex)
            {
                log.Error(ex);
            }
        }

        #endregion

        #region public methods

        /// <summary>
        /// Finds places tagged city, town, suburb, village or hamlet whose name matches cityname
        /// case-insensitively through ILIKE, with '*' acting as a wildcard.
        /// </summary>
        public bool searchCoordinateToCityName(string cityname)
        {
            if (cityname.IsValid())
            {
                try
                {
                    using OdbcCommand dbcmd = this.m_dbconn.CreateCommand();

                    StringBuilder querysearch = new StringBuilder();

                    // Columns come back as X, Y, name, which is the order the reader loop below
                    // relies on. Reordering them means changing both places.
                    querysearch.AppendLine("SELECT  X(way), Y(way), name ");
                    querysearch.AppendLine("FROM planet_osm_point ");
                    querysearch.AppendLine("WHERE (place like 'city' OR place like 'town' OR place like 'suburb' OR place like 'village' OR place like 'hamlet') ");
                    querysearch.AppendLine("AND name ILIKE ?");

                    dbcmd.CommandText = querysearch.ToString();
                    // ODBC binds '?' placeholders by position, so the parameter name plays no part
                    // in matching. Replacing '*' with '%' turns a pattern such as 'Berl*' into
                    // 'Berl%', which matches any name that starts with that text.
                    dbcmd.Parameters.AddWithValue("@name", cityname.Replace('*', '%'));

                    log.Debug(System.Reflection.MethodBase.GetCurrentMethod().Name + ": " + dbcmd.CommandText);

                    using OdbcDataReader reader = dbcmd.ExecuteReader();

                    // The list is cleared only after the query has run, so a failure in
                    // ExecuteReader leaves the previous results in place. A failure while reading
                    // rows leaves the rows read so far.
                    this.m_locations.Clear();

                    while (reader.Read())
                    {
                        Location loc = new Location();
                        // Point X is stored as Longitude and Y as Latitude.
                        loc.Longitude = reader.GetDouble(0);
                        loc.Latitude = reader.GetDouble(1);
                        loc.Name = reader.GetString(2);

                        this.m_locations.Add(loc);
                    }

                    return true;
                }
                catch (Exception ex)
                {
                    log.Error(ex);
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Same place search, but it matches by sound: soundex(name) = soundex(input) lets
        /// spellings that sound alike match, such as Smith and Smyth. The input is bound unchanged,
        /// so '*' is not a wildcard here, and results are sorted by name.
        /// </summary>
        public bool searchCoordinateToCityNameSoundex(string cityname)
        {
            if (cityname.IsValid())
            {
                try
                {
                    using OdbcCommand dbcmd = this.m_dbconn.CreateCommand();

                    StringBuilder querysearch = new StringBuilder();

                    querysearch.AppendLine("SELECT  X(way), Y(way), name ");
                    querysearch.AppendLine("FROM planet_osm_point ");
                    querysearch.AppendLine("WHERE (place like 'city' OR place like 'town' OR place like 'suburb' OR place like 'village' OR place like 'hamlet') ");
                    querysearch.AppendLine("AND soundex(name) = soundex(?) ");
                    querysearch.AppendLine("ORDER BY name");

                    dbcmd.CommandText = querysearch.ToString();
                    dbcmd.Parameters.AddWithValue("@name", cityname);

                    log.Debug(System.Reflection.MethodBase.GetCurrentMethod().Name + ": " + dbcmd.CommandText);

                    using OdbcDataReader reader = dbcmd.ExecuteReader();

                    this.m_locations.Clear();

                    while (reader.Read())
                    {
                        Location loc = new Location();
                        loc.Longitude = reader.GetDouble(0);
                        loc.Latitude = reader.GetDouble(1);
                        loc.Name = reader.GetString(2);

                        this.m_locations.Add(loc);
                    }

                    return true;
                }
                catch (Exception ex)
                {
                    log.Error(ex);
                    return false;
                }
            }
            else
            {
                return false;
            }
        }


        /// <summary>
        /// Finds lines of the listed highway kinds whose name matches streetname through ILIKE and
        /// whose bounding box overlaps a buffer of radius buffer around the point (l, b) in SRID
        /// 4326.
        /// </summary>
        public bool searchCoordinateToStreetName(string streetname, string l, string b, string buffer)
        {
            if (streetname.IsValid())
            {
                try
                {
                    using OdbcCommand dbcmd = this.m_dbconn.CreateCommand();

                    StringBuilder querysearch = new StringBuilder();

                    // x and y are the centre of each line's bounding box, not a point on the line.
                    // For example, with xmin 8.0 and xmax 8.4, (8.4 - 8.0) / 2 + 8.0 gives 8.2.
                    // The columns come back as name, x, y, unlike the place queries.
                    querysearch.AppendLine("SELECT  name, (xmax(box2d(way)) - xmin(box2d(way))) /2 + xmin(box2d(way)) as x, (ymax(box2d(way)) - ymin(box2d(way))) /2 + ymin(box2d(way)) as y ");
                    querysearch.AppendLine("FROM planet_osm_line ");
                    querysearch.AppendLine("WHERE (highway like 'motorway' OR highway like 'trunk' OR highway like 'primary' OR highway like 'secondary' OR highway like 'tertiary' OR highway like 'unclassified' OR highway like 'road' OR highway like 'residential' OR highway like 'service' OR highway like 'track' OR highway like 'pedestrian') ");
                    // The coordinates and buffer are put into the SQL text only after passing
                    // through toSqlNumber, so only formatted numbers reach the string. A value it
                    // cannot parse throws, and the method returns false. The buffer distance is in
                    // the units of SRID 4326, which are degrees, and && compares bounding boxes
                    // only.
                    querysearch.AppendLine("AND ST_Buffer(GeometryFromText('POINT (" + toSqlNumber(l) + " " + toSqlNumber(b) + ")', 4326), " + toSqlNumber(buffer) + ") && way ");
                    querysearch.AppendLine("AND name ILIKE ?");

                    dbcmd.CommandText = querysearch.ToString();
                    dbcmd.Parameters.AddWithValue("@name", streetname.Replace('*', '%'));

                    log.Debug(System.Reflection.MethodBase.GetCurrentMethod().Name + ": " + dbcmd.CommandText);

                    using OdbcDataReader reader = dbcmd.ExecuteReader();

                    this.m_locations.Clear();

                    while (reader.Read())
                    {
                        Location loc = new Location();
                        // These ordinals follow the name, x, y select list of this query.
                        loc.Name = reader.GetString(0);
                        loc.Longitude = reader.GetDouble(1);
                        loc.Latitude = reader.GetDouble(2);

                        this.m_locations.Add(loc);
                    }

                    return true;
                }
                catch (Exception ex)
                {
                    log.Error(ex);
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Soundex counterpart of the point-and-buffer street search. The name is bound unchanged,
        /// and results are ordered by name.
        /// </summary>
        public bool searchCoordinateToStreetNameSoundex(string streetname, string l, string b, string buffer)
        {
            if (streetname.IsValid())
            {
                try
                {
                    using OdbcCommand dbcmd = this.m_dbconn.CreateCommand();

                    StringBuilder querysearch = new StringBuilder();

                    querysearch.AppendLine("SELECT  name, (xmax(box2d(way)) - xmin(box2d(way))) /2 + xmin(box2d(way)) as x, (ymax(box2d(way)) - ymin(box2d(way))) /2 + ymin(box2d(way)) as y ");
                    querysearch.AppendLine("FROM planet_osm_line ");
                    querysearch.AppendLine("WHERE (highway like 'motorway' OR highway like 'trunk' OR highway like 'primary' OR highway like 'secondary' OR highway like 'tertiary' OR highway like 'unclassified' OR highway like 'road' OR highway like 'residential' OR highway like 'service' OR highway like 'track' OR highway like 'pedestrian') ");
                    querysearch.AppendLine("AND ST_Buffer(GeometryFromText('POINT (" + toSqlNumber(l) + " " + toSqlNumber(b) + ")', 4326), " + toSqlNumber(buffer) + ") && way ");
                    querysearch.AppendLine("AND soundex(name) = soundex(?) ");
                    querysearch.AppendLine("ORDER BY name");

                    dbcmd.CommandText = querysearch.ToString();
                    dbcmd.Parameters.AddWithValue("@name", streetname);

                    log.Debug(System.Reflection.MethodBase.GetCurrentMethod().Name + ": " + dbcmd.CommandText);

                    using OdbcDataReader reader = dbcmd.ExecuteReader();

                    this.m_locations.Clear();

                    while (reader.Read())
                    {
                        Location loc = new Location();
                        loc.Name = reader.GetString(0);
                        loc.Longitude = reader.GetDouble(1);
                        loc.Latitude = reader.GetDouble(2);

                        this.m_locations.Add(loc);
                    }

                    return true;
                }
                catch (Exception ex)
                {
                    log.Error(ex);
                    return false;
                }
            }
            else
            {
                return false;
            }
        }



        /// <summary>
        /// Street search limited to the rectangle with corners (xmin, ymin) and (xmax, ymax). The
        /// envelope of that two-point LINESTRING is the box that &amp;&amp; tests against each
        /// way's bounding box, and swapped corners yield the same box. This overload and its
        /// soundex twin log no command text.
        /// </summary>
        public bool searchCoordinateToStreetName(string streetname, string xmin, string ymin, string xmax, string ymax)
        {
            if (streetname.IsValid())
            {
                try
                {
                    using OdbcCommand dbcmd = this.m_dbconn.CreateCommand();

                    StringBuilder querysearch = new StringBuilder();

                    querysearch.AppendLine("SELECT  name, (xmax(box2d(way)) - xmin(box2d(way))) /2 + xmin(box2d(way)) as x, (ymax(box2d(way)) - ymin(box2d(way))) /2 + ymin(box2d(way)) as y ");
                    querysearch.AppendLine("FROM planet_osm_line ");
                    querysearch.AppendLine("WHERE (highway like 'motorway' OR highway like 'trunk' OR highway like 'primary' OR highway like 'secondary' OR highway like 'tertiary' OR highway like 'unclassified' OR highway like 'road' OR highway like 'residential' OR highway like 'service' OR highway like 'track' OR highway like 'pedestrian') ");
                    querysearch.AppendLine("AND envelope(GeometryFromText('LINESTRING (" + toSqlNumber(xmin) + " " + toSqlNumber(ymin) + "," + toSqlNumber(xmax) + " " + toSqlNumber(ymax) + ")', 4326)) && way ");
                    querysearch.AppendLine("AND name ILIKE ?");

                    dbcmd.CommandText = querysearch.ToString();
                    dbcmd.Parameters.AddWithValue("@name", streetname.Replace('*', '%'));

                    using OdbcDataReader reader = dbcmd.ExecuteReader();

                    this.m_locations.Clear();

                    while (reader.Read())
                    {
                        Location loc = new Location();
                        loc.Name = reader.GetString(0);
                        loc.Longitude = reader.GetDouble(1);
                        loc.Latitude = reader.GetDouble(2);

                        this.m_locations.Add(loc);
                    }

                    return true;
                }
                catch (Exception ex)
                {
                    log.Error(ex);
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Soundex counterpart of the rectangle street search. The name is bound unchanged, and
        /// results are ordered by name.
        /// </summary>
        public bool searchCoordinateToStreetNameSoundex(string streetname, string xmin, string ymin, string xmax, string ymax)
        {
            if (streetname.IsValid())
            {
                try
                {
                    using OdbcCommand dbcmd = this.m_dbconn.CreateCommand();

                    StringBuilder querysearch = new StringBuilder();

                    querysearch.AppendLine("SELECT  name, (xmax(box2d(way)) - xmin(box2d(way))) /2 + xmin(box2d(way)) as x, (ymax(box2d(way)) - ymin(box2d(way))) /2 + ymin(box2d(way)) as y ");
                    querysearch.AppendLine("FROM planet_osm_line ");
                    querysearch.AppendLine("WHERE (highway like 'motorway' OR highway like 'trunk' OR highway like 'primary' OR highway like 'secondary' OR highway like 'tertiary' OR highway like 'unclassified' OR highway like 'road' OR highway like 'residential' OR highway like 'service' OR highway like 'track' OR highway like 'pedestrian') ");
                    querysearch.AppendLine("AND envelope(GeometryFromText('LINESTRING (" + toSqlNumber(xmin) + " " + toSqlNumber(ymin) + "," + toSqlNumber(xmax) + " " + toSqlNumber(ymax) + ")', 4326)) && way ");
                    querysearch.AppendLine("AND soundex(name) = soundex(?) ");
                    querysearch.AppendLine("ORDER BY name");

                    dbcmd.CommandText = querysearch.ToString();
                    dbcmd.Parameters.AddWithValue("@name", streetname);

                    using OdbcDataReader reader = dbcmd.ExecuteReader();

                    this.m_locations.Clear();

                    while (reader.Read())
                    {
                        Location loc = new Location();
                        loc.Name = reader.GetString(0);
                        loc.Longitude = reader.GetDouble(1);
                        loc.Latitude = reader.GetDouble(2);

                        this.m_locations.Add(loc);
                    }

                    return true;
                }
                catch (Exception ex)
                {
                    log.Error(ex);
                    return false;
                }
            }
            else
            {
                return false;
            }
        }
        #endregion

        #region private methods
        /// <summary>
        /// Normalises a user-entered number before it is put into the SQL text. Commas become dots,
        /// the text is parsed with the invariant culture, and the round-trip format writes it back,
        /// so '7,25' becomes '7.25' and '1e-3' becomes '0.001'. A grouped value such as '1.234,5'
        /// becomes '1.234.5' and throws FormatException, and null input also throws. The calling
        /// search catches these and returns false.
        /// </summary>
        private static string toSqlNumber(string value)
        {
            double number = double.Parse(value.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture);
            return number.ToString("R", CultureInfo.InvariantCulture);
        }
        #endregion

        #region interface IDisposable
        /// <summary>
        /// Closes the connection and drops the reference, so a second call does nothing. Searches
        /// after disposal fail and return false.
        /// </summary>
        public void Dispose()
        {
            if (this.m_dbconn != null)
            {
                this.m_dbconn.Close();
                this.m_dbconn = null;
            }
        }
        #endregion
    }
}
