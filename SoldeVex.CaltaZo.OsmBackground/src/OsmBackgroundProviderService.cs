using System;
using System.Drawing;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Diagnostics;
using System.Globalization;
using System.Threading;

using log4net;

using SoldeVex.Utilities;
using SoldeVex.Mathematics;

namespace SoldeVex.CaltaZo.OsmBackground
{
    /// <summary>
    /// Signature of callMapnikProcess, so the render can run through BeginInvoke and EndInvoke. The
    /// returned array is read by position: it holds either a single ReturnCode after an exception,
    /// or the image path, width, height and style file path.
    /// </summary>
    delegate object[] CallMapnikRendererWorkerProcess(int callerId, string workingDirectory, int canvasWidth, int canvasHeight, string projection, string requestBBox);

    /// <summary>
    /// The OsmBackgrounProvider Server
    /// </summary>
    internal class OsmBackgroundProviderService
    {
        /// <summary>
        /// The initialized logging instance (log4net)
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);


        /// <summary>
        /// Maps the caller id (the hwnd passed to the get-map call) to the Process rendering for
        /// it. Every access happens inside a lock on this table, because worker threads and
        /// StopServer touch it from different threads.
        /// </summary>
        private Hashtable m_hashtableProcesses = new Hashtable();

        /// <summary>
        /// Set by GpsSetCoordinateSystemName. callMapnikProcess chooses a scale-dependent style
        /// file only while this is set, because the scale denominator needs its ScaleAt.
        /// </summary>
        private Projection m_projection = null;

        /// <summary>
        /// Compared case-insensitively with EPSG:3857 to choose the Mercator branch. Any other
        /// value, null included, takes the UTM computation.
        /// </summary>
        private string m_crsName = null;

        /// <summary>
        /// Both callback setters overwrite this, so the image and error callbacks always go to
        /// whichever caller registered last.
        /// </summary>
        private object  m_theCaller                        = null;  // Identifies the calling form or component
        private object  m_theCallersData                   = null;  // Identifies additional user supplied data
        private string  m_gpsImageCallbackName             = null;  // Identifies the client's image callback
        private string  m_gpsErrorCallbackName             = null;  // Identifies the client's error callback

        private string m_xmlDocument = null;
        /// <summary>
        /// Never assigned anywhere in this class, so the InitialXmlData getter yields null. The
        /// setter writes its parsed result into m_layerList instead.
        /// </summary>
        private readonly string m_initialXmlData = null;

        /// <summary>
        /// Gates the TEXT layer. When false, callMapnikProcess behaves as if TEXT had not been
        /// listed, even if m_layerList contains it.
        /// </summary>
        private bool m_fTexteAnzeigen = true;

        /// <summary>
        /// Filled only by the InitialXmlData setter, with TEXT or GRUNDRISS, and never cleared, so
        /// layers from repeated sets accumulate. It is only queried with Contains, both to choose
        /// the style file pattern and to decide on transparency in asyncSendImageResponse.
        /// </summary>
        private List<string> m_layerList = new List<string>();

        /// <summary>
        /// Initializes a new instance of the <see cref="OsmBackgroundProviderService"/> class
        /// </summary>
        public OsmBackgroundProviderService()
        {
        }

        public bool TexteAnzeigen
        {
            get { return m_fTexteAnzeigen; }
            set { m_fTexteAnzeigen = value; }
        }

        /// <summary>
        /// Stops the running server
        /// </summary>
        public void StopServer()
        {
            // A Kill that throws, for example on a finished and disposed process, is logged, and
            // the remaining processes are still killed before the Clear.
            try
            {
                // Locking the same table that callMapnikProcess locks keeps a worker from
                // inserting a process while the keys are enumerated and cleared.
                lock (m_hashtableProcesses)
                {
                    foreach (object key in m_hashtableProcesses.Keys)
                    {
                        Process p = m_hashtableProcesses[key] as Process;

                        // hopefully cleanup
                        if (p != null)
                            try { p.Kill(); } catch (Exception ex) { log.Warn(ex.Message); }
                    }

                    // Entries are dropped even where Kill failed, so a later request for the same
                    // caller finds no earlier process to stop.
                    m_hashtableProcesses.Clear();
                }
            }
            catch (Exception ex)
            {
                // Catches anything thrown outside the per-process Kill, so StopServer itself never
                // throws to its caller.
                log.Warn(ex.Message);
            }
        }
        
        #region Client Contract

        /// <summary>
        /// The stored name is later invoked on the caller with three arguments: the Bitmap (or
        /// null), the user data and the XML string. Calling this replaces the caller used by the
        /// error callback as well.
        /// </summary>
        public void GpsSetImageCallbackName(object theCaller, string gpsCallbackName)
        {
            m_theCaller = theCaller;
            m_gpsImageCallbackName  = gpsCallbackName;
        }

        public void GpsSetErrorCallbackName(object theCaller, string gpsCallbackName)
        {
            m_theCaller = theCaller;
            m_gpsErrorCallbackName  = gpsCallbackName;
        }

        /// <summary>
        /// Projection.Create is stored as returned. The method returns true in every case in which
        /// it does not throw, and m_crsName alone decides between the Mercator and UTM branches
        /// later.
        /// </summary>
        public bool GpsSetCoordinateSystemName(string crsName)
        {
            m_crsName = crsName;
            
            m_projection = Projection.Create(m_crsName);

            return true;
        }

        /// <summary>
        /// Write-only. The value is handed back unchanged as the user data argument of both
        /// callbacks.
        /// </summary>
        public object Userdata
        {
            set { m_theCallersData = value; }
        }

        public string InitialXmlData
        {
            get { return m_initialXmlData; }
            // XmlResolver is set to null so that no external DTDs or entities are fetched while
            // loading. A null value leaves the layer list as it was, and malformed XML throws from
            // LoadXml to the setter's caller.
            set {
                if (value != null)
                {
                    System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
                    doc.XmlResolver = null;
                    doc.LoadXml(value);
                    // A relative XPath from the document node matches only a root element with
                    // exactly this name, so any other root makes the setter add nothing.
                    System.Xml.XmlNode rootNode  = doc.SelectSingleNode("OsmBackgroundProvider");
                    if (rootNode != null)
                    {
                        System.Xml.XmlNode tempNode = rootNode.SelectSingleNode("Temp/Layers");
                        if (tempNode != null)
                        {
                            // Only the first layer element is read; any further layer siblings are
                            // ignored.
                            System.Xml.XmlNode layerNode = tempNode.SelectSingleNode("layer");
                            if (layerNode != null)
                            {
                                // The element text is compared against TEXT and GRUNDRISS, and
                                // only those two are added, so other layer names never reach
                                // callMapnikProcess.
                                if (layerNode.InnerText.IsOneOf("TEXT", "GRUNDRISS"))
                                    m_layerList.Add(layerNode.InnerText);
                            }
                        }
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// Gets the map from the background provider.  The map will be a combination
        /// of the underlying layers contained in the background provider database
        /// </summary>
        /// <param name="hwnd">The handle request came from</param>
        /// <param name="canvasWidth">Width of the requested image in pixels</param>
        /// <param name="canvasHeight">Height of the requested image in pixels</param>
        /// <param name="utmZone">Das UTM Zone UTM-Koordinatensystem</param>
        /// <param name="utmNorth">Upper latitude of calculated bounding box</param>
        /// <param name="utmWest">Left longitude of calculated bounding box</param>
        /// <param name="utmSouth">Lower latitude of calculated bounding box</param>
        /// <param name="utmEast">Right longitude of calculated bounding box</param>
        /// <returns>Ergebnis-Code</returns>
        public ReturnCode osmBackgroundProviderGetMapCall(string xmlDocument, int hwnd, int canvasWidth, int canvasHeight, int? utmZone, double utmNorth, double utmWest, double utmSouth, double utmEast)
        {
            log.Debug("Enter osmBackgroundProviderGetMapCall:  " + DateTime.Now.ToString());

            // Each of the two branches below assigns both strings before the validation that
            // follows.
            string projection = null;
            string requestBBox = null;


            // With m_crsName null, String.Compare does not return 0, so the UTM branch runs. In
            // the Mercator branch, coordinates are used as given apart from rounding: for example,
            // west 1234567.891 becomes 1234567.89.
            if (String.Compare(m_crsName, "EPSG:3857", true) == 0) // ist es Merkator?
            {
                double mWest  = Math.Round(utmWest, 2);
                double mSouth = Math.Round(utmSouth, 2);

                double mEast  = Math.Round(utmEast, 2);
                double mNorth = Math.Round(utmNorth, 2);

                // InvariantCulture keeps the decimal point a dot on any locale. callMapnikProcess
                // later splits this string on commas, so a comma decimal separator would break
                // that split. Example: 1000.5, 2000.25, 3000, 4000.75 gives "1000.50, 2000.25,
                // 3000.00, 4000.75".
                requestBBox = String.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:F2}, {1:F2}, {2:F2}, {3:F2}", mWest, mSouth, mEast, mNorth);
                projection = "+proj=merc +a=6378137 +b=6378137 +lat_ts=0.0 +lon_0=0.0 +x_0=0.0 +y_0=0.0 +k=1.0 +units=m  +nadgrids=@null +no_defs +over";
            }
            else
            {
                // The helper takes west, south, east, north, whereas this method receives north,
                // west, south, east. The arguments are reordered here on purpose.
                computeRequestKoordinateAndProj(utmZone, utmWest, utmSouth, utmEast, utmNorth, out projection, out requestBBox);
            }

            log.Info("projection:  " + projection);
            log.Info("requestBBox: " + requestBBox);

            if (projection == null)
            {
                string errorMessage = "Fehlerhafter Projektionsstring (projection == null)";
                log.Error(errorMessage);
                return ReturnCode.Error(errorMessage);
            }
            else if (requestBBox == null)
            {
                string errorMessage = "Fehlerhafte BBOX (requestBBox == null)";
                log.Error(errorMessage);
                return ReturnCode.Error(errorMessage);
            }
            else
            {
                if (canvasHeight > 0 && canvasWidth > 0)
                {
                    // Erstellen eines Delegaten, der auf diese Methode zeigt.
                    // Die Parameter werden an der Konstruktor des Delegate übergeben.
                    CallMapnikRendererWorkerProcess delegateProzess = new CallMapnikRendererWorkerProcess(this.callMapnikProcess);

                    // Starten des asynchronen Verarbeitung des Methoden-Aufrufs
                    log.Info("BeginInvoke: Calling async mapnik renderer process");
                    // Checked here on the calling thread, so that an unset variable or a wrong
                    // path is returned as a ReturnCode rather than arriving through the error
                    // callback. The worker reads the variable again to locate the osm_mapnik
                    // styles.
                    string osmMap = Environment.GetEnvironmentVariable("CALTAZO_OSM_PATH");
                    if (osmMap.IsValid())
                    {
                        DirectoryInfo osmPath = new DirectoryInfo(osmMap);
                        // BeginInvoke runs callMapnikProcess on a thread-pool thread, with hwnd as
                        // the callerId. The delegate is passed as the state object so that
                        // asyncSendImageResponse can call EndInvoke on it.
                        if (osmPath.Exists)
                        	delegateProzess.BeginInvoke(hwnd, osmPath.FullName, canvasWidth, canvasHeight, projection, requestBBox, asyncSendImageResponse, delegateProzess); // Starten des asynchronen Verarbeitung des Methoden-Aufrufs
                        else
                        {
                            string errorMessage = "Umgebungsvariable CALTAZO_OSM_PATH zeigt auf einen falschen Pfad: " + osmMap;
                            log.Error(errorMessage);
                            return ReturnCode.Error(errorMessage);
                        }
                    }
                    else
                    {
                        string errorMessage = "Die Umgebungsvariable CALTAZO_OSM_PATH ist nicht gesetzt!" + osmMap;
                        log.Error(errorMessage);
                        return ReturnCode.Error(errorMessage);
                    }
                }

                // Copyright in Response schreiben.
                setCopyRightResponse();

                log.Debug("Leave osmBackgroundProviderGetMapCall");
                // OK only means that the render was started. Its outcome reaches the client later,
                // through the image or error callback.
                return ReturnCode.OK;
            }
        }

        /// <summary>
        /// Runs on a worker thread. It registers a new Process for the caller, picks a style file
        /// matching the current scale and layers, runs the Python script and waits for it to exit.
        /// If a TEXT layer is wanted but no matching style file exists, no process runs and the
        /// image path in the result stays null.
        /// </summary>
        private object[] callMapnikProcess(int callerId, string workingDirectory, int canvasWidth, int canvasHeight, string projection, string requestBBox)
        {
            log.Debug("Enter callMapnikProcess");

            // Value written into the text_status entity of a copied style file. A file whose
            // status already equals it is used in place without a copy.
            string imposmText = "on";

            string responseImage  = null;
            string imposmXmlFile  = null;

            try
            {
                // Registered before it is started, so that StopServer, or a later request for the
                // same callerId, can kill it.
                Process mapnikProc = new Process();
                lock (m_hashtableProcesses)
                {
                    // A missing key reads as null from the Hashtable. Any exception from killing
                    // the earlier process, for example because it has already exited, is swallowed
                    // before the entry is replaced.
                    try { if (m_hashtableProcesses[callerId] != null) (m_hashtableProcesses[callerId] as Process).Kill(); } catch {}
                    m_hashtableProcesses[callerId] = mapnikProc;
                }

                // Mapnik starten
                mapnikProc.StartInfo.LoadUserProfile       = true;  // Benutzerprofile werden beim Starten des Prozesses geladen, ...
                mapnikProc.StartInfo.WorkingDirectory      = workingDirectory;
                log.Debug("workingDirectory: " + workingDirectory);
                mapnikProc.StartInfo.UseShellExecute       = false; // weshalb UseShellExecute = false sein muß, wenn man Umgebungsvariablen setzen will!
                mapnikProc.StartInfo.CreateNoWindow        = true;
                // Both streams are redirected and read further down; the exit code is never
                // checked, so stderr output is the only failure signal.
                mapnikProc.StartInfo.RedirectStandardError = true;
                mapnikProc.StartInfo.RedirectStandardOutput = true;

                // Layermix mit einer bestimmten Reihenfolge aufbauen.
                // Hier wird entschieden, ob der Text in der Imposm-Datei drin sein soll oder in einem zweiten Layer (postgresDatei) liegen soll.
                bool renderGrundriss = m_layerList.Contains("GRUNDRISS");
                // When both TEXT and GRUNDRISS are listed, the text pattern takes precedence over
                // the plain one.
                bool renderText      = m_fTexteAnzeigen && m_layerList.Contains("TEXT");

                // Prüfen des Zoom-Levels - benutze dazu die Bounding-Box
                string relPath     = "osm_mapnik";
                string osmMap      = Environment.GetEnvironmentVariable("CALTAZO_OSM_PATH");
                // Without a projection no scale can be computed, so no style file is chosen. The
                // default osm.xml is then used, unless text is wanted, in which case nothing is
                // rendered.
                if (osmMap != null && m_projection != null)
                {
                    string dirOsmMapnik = Path.Combine(osmMap, relPath);
                    if (Directory.Exists(dirOsmMapnik))
                    {
                        // Text layers use files ending in _text.xml. The GRUNDRISS pattern
                        // osm-imposm3*.xml also matches those text files; sorted by name as
                        // Windows lists them, each map style comes before its _text twin.
                        string imposmPattern = (renderText ? "osm-imposm3*_text.xml" : (renderGrundriss ? "osm-imposm3*.xml" : null));
                        // When neither layer is listed there is no pattern, and therefore no file
                        // list.
                        string[] files = (imposmPattern == null ? null : Directory.GetFiles(dirOsmMapnik, imposmPattern));
                        if (files != null && 0 < files.Length)
                        {
                            // Directory.GetFiles returns files in no guaranteed order, so they are
                            // sorted ordinally and case-insensitively; the first file whose scale
                            // range matches wins.
                            Array.Sort(files, StringComparer.OrdinalIgnoreCase);
                            // Expects four comma-separated values in w, s, e, n order.
                            // NumberStyles.Any accepts the space after each comma. A part that
                            // fails to parse stays 0, and fewer than four parts throws on
                            // indexing, which lands in the catch.
                            string[] doubleVals = requestBBox.Split(',');
                            double[] BBoxVal = new double[doubleVals.Length];
                            for (int i = 0; i < doubleVals.Length; i++)
                            {
                                double val;
                                if (double.TryParse(doubleVals[i], NumberStyles.Any, NumberFormatInfo.InvariantInfo, out val))
                                    BBoxVal[i] = val;

                            }

                            //                            w,s,e,n
                            // Bounding-Box hat die Reihenfolge: minX(-92.4944),minY(40.7906),maxX(-87.3989),maxY(44.787)
                            double xSpan = (BBoxVal[2] - BBoxVal[0]) / canvasWidth; // maxX-minX
                            double ySpan = (BBoxVal[3] - BBoxVal[1]) / canvasHeight;   //maxY-minY
                            // The x and y map units per pixel are summed, scaled by 1885.0 and
                            // divided by ScaleAt at the bbox centre. Example: bbox 1000, 2000,
                            // 3000, 4000 on 800 by 600 gives xSpan 2.5 and ySpan 3.333, and 1885
                            // times 5.833 is about 10996.7 before the division at centre (2000,
                            // 3000).
                            double mScaleDenominator = 1885.0 * (xSpan + ySpan) / m_projection.ScaleAt(0.5*(BBoxVal[2] + BBoxVal[0]), 0.5 * (BBoxVal[3] + BBoxVal[1]));

                            // Becomes non-null only when a patched copy was written. After the
                            // loop it decides between an absolute path and a path relative to
                            // osm_mapnik.
                            string dstFile = null;
                            foreach (string file in files)
                            {
                                string status = null;

                                // Each file is read line by line only until both scale bounds have
                                // been parsed, so text_status is captured only if it appears
                                // before the second bound.
                                using (StreamReader sr = new StreamReader(file, System.Text.Encoding.Default))
                                {
                                    string strLine;
                                    double minScaleNumber = 0.0;
                                    double maxScaleNumber = 0.0;
                                    int scaleCount        = 0;

                                    while ((strLine = sr.ReadLine()) != null)
                                    {
                                        // ENTITY lines are split on double quotes and the second
                                        // piece is taken. For example, <!ENTITY min_scaleNumber
                                        // "25000"> yields 25000 as strValues[1]. A value that
                                        // fails to parse is not counted.
                                        if (strLine.Contains("ENTITY"))
                                        {
                                            if (strLine.IndexOf("min_scaleNumber") != -1)
                                            {
                                                string[] strValues = strLine.Split("\"".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                                                double val;
                                                if (double.TryParse(strValues[1], out val))
                                                {
                                                    minScaleNumber = val;
                                                    ++scaleCount;
                                                }
                                            }
                                            else if (strLine.IndexOf("max_scaleNumber") != -1)
                                            {
                                                string[] strValues = strLine.Split("\"".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                                                double val;
                                                if (double.TryParse(strValues[1], out val))
                                                {
                                                    maxScaleNumber = val;
                                                    ++scaleCount;
                                                }
                                            }
                                            else if (strLine.IndexOf("text_status") != -1)
                                            {
                                                string[] strValues = strLine.Split("\"".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                                                status = strValues[1];
                                            }
                                        }

                                        // Once both bounds are known, the scan stops for this file
                                        // whether or not it matched. A file lacking either bound
                                        // is read to the end and never selected. The range is open
                                        // below and closed above: min 5000 and max 25000 accept
                                        // 5000 < d <= 25000.
                                        if (2 == scaleCount)
                                        {
                                            if (minScaleNumber < mScaleDenominator && mScaleDenominator <= maxScaleNumber)
                                            {
                                                imposmXmlFile = Path.GetFileName(file);
                                                log.Info("Imposm3 special file: " + file);
                                            }
                                                    
                                            break;
                                        }
                                    }
                                }

                                // The first matching file in sorted order ends the search, whether
                                // or not it needed a copy.
                                if (imposmXmlFile != null)
                                {
                                    // A file without a text_status entity, or one already set to
                                    // on, is used in place. Otherwise a copy goes to the local
                                    // application data folder, overwriting any earlier copy of the
                                    // same name.
                                    if (status != null && status != imposmText)
                                    {
                                        // copy file from read-only destination to temp
                                        dstFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), Path.GetFileName(file));

                                        using (StreamWriter sw = new StreamWriter(dstFile, false, System.Text.Encoding.Default))
                                        {
                                            using (StreamReader sr = new StreamReader(file, System.Text.Encoding.Default))
                                            {
                                                string strLine;
                                                while ((strLine = sr.ReadLine()) != null)
                                                {
                                                    if (strLine.Contains("ENTITY"))
                                                    {
                                                        if (strLine.IndexOf("text_status") != -1)
                                                        {
                                                            string[] strValues = strLine.Split("\"".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                                                            // The split pieces have lost their quotes, so the
                                                            // new value is quoted again before joining. For
                                                            // example, <!ENTITY text_status "off"> is rewritten
                                                            // as <!ENTITY text_status "on">.
                                                            strValues[1] = "\"" + imposmText + "\"";
                                                            sw.WriteLine(String.Join(null, strValues));
                                                            continue;
                                                        }
                                                    }

                                                    sw.WriteLine(strLine);
                                                }
                                            }
                                        }

                                        // The copy is passed as an absolute path. The original
                                        // file is instead prefixed with relPath further down,
                                        // because the script runs with CALTAZO_OSM_PATH as its
                                        // working directory.
                                        imposmXmlFile = dstFile;
                                    }

                                    break;
                                }
                            }

                            // try nullform
                            if (dstFile == null && imposmXmlFile != null)
                                imposmXmlFile = Path.Combine(relPath, imposmXmlFile);
                        }
                    }
                }

                // Renders with the chosen style file, or with the default osm.xml when text is not
                // wanted. A TEXT request without a matching file starts no process, and
                // asyncSendImageResponse then passes null to the image callback.
                if (imposmXmlFile != null || !renderText)
                {

                    // openstreetmap- Skript bauen (Dateistruktur laut CALTAZO-DOC).
                    string pythonScriptPath = Path.Combine(relPath, "generate_caltazo_image.py");
                    log.Debug("pythonScriptPath: " + pythonScriptPath);

                    // Responsebilddatei bauen
                    int managedThreadId = Thread.CurrentThread.ManagedThreadId;
                    TimeSpan sinceMidnight = DateTime.Now - DateTime.Today;
                    // The file name combines the thread id with milliseconds since midnight:
                    // thread 7 at 00:00:01.500 gives Mapnik_7_1500.png in the temp folder. If
                    // computeMapnikImagePath returns null, the path simply starts with the
                    // backslash.
                    responseImage = computeMapnikImagePath() + @"\Mapnik_" + managedThreadId.ToString() + "_" + ((long)sinceMidnight.TotalMilliseconds).ToString() + ".png";
                    log.Debug("responseImage: " + responseImage);

                    // For example, 800 600 "<temp>\Mapnik_7_1500.png". The image path is quoted
                    // because it may contain spaces.
                    string imageArgs = canvasWidth.ToString() + " " + canvasHeight.ToString() + " " + '\"' + responseImage + '\"'; // Bildausdehnung
                    log.Debug("canvasWidth: " + canvasWidth.ToString());
                    log.Debug("canvasHeight: " + canvasHeight.ToString());

                    // Exe-Parameter zusammenstellen und Prozess starten
                    mapnikProc.StartInfo.FileName  = "python.exe";

                    // The bbox and the projection are quoted because both contain spaces, for
                    // example "1000.50, 2000.25, 3000.00, 4000.75", and so are the paths, which may
                    // contain spaces too. Quoting keeps each of them a single argument for the
                    // script. The script path, bbox, size, output image, projection and style file
                    // must stay in this order.
                    mapnikProc.StartInfo.Arguments = '\"' + pythonScriptPath + '\"' + " " + '\"' + requestBBox + '\"' + " " + imageArgs + " " + '\"' + projection + '\"' + " " + '\"' + Path.Combine(relPath, "osm.xml") + '\"';
                    // Only the last argument differs: a scale-matched style file replaces the
                    // default osm.xml.
                    if (imposmXmlFile != null)
                        mapnikProc.StartInfo.Arguments = '\"' + pythonScriptPath + '\"' + " " + '\"' + requestBBox + '\"' + " " + imageArgs + " " + '\"' + projection + '\"' + " " + '\"' + imposmXmlFile + '\"';

                    mapnikProc.Start();
                    // stdout is read on another thread meanwhile, so a script that fills its pipe
                    // is not left waiting while stderr is read to the end.
                    System.Threading.Tasks.Task<string> mapnikStdOut = mapnikProc.StandardOutput.ReadToEndAsync();

                    // ReadToEnd blocks until the script closes stderr, which normally happens when
                    // it exits.
                    string mapnikOut = mapnikProc.StandardError.ReadToEnd();
                    // Any stderr output counts as an error. It is logged, and if the script wrote
                    // no image, an image showing the error text is drawn so that the client still
                    // receives a picture of the requested size.
                    if(mapnikOut.Length>0)
                    {
                        writeMapnikErrorLog(mapnikOut);
                        if (responseImage != null && !File.Exists(responseImage))
                        {
                            // create image with mapnik error text as content
                            Bitmap bmp = new Bitmap(canvasWidth, canvasHeight);
                            Graphics gfx = Graphics.FromImage(bmp);
                            gfx.FillRectangle(Brushes.White, 0, 0, canvasWidth, canvasHeight);
                            Font drawFont = new Font(FontFamily.GenericSansSerif, 10);
                            float totalHeight = 0;
                            float maxWidth = 0;
                            string[] lines = mapnikOut.Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
                            foreach (string line in lines)
                            {
                                SizeF lineSize = gfx.MeasureString(line, drawFont);
                                maxWidth = Math.Max(maxWidth, lineSize.Width);
                                totalHeight += lineSize.Height;
                            }
                            // Lines are centred horizontally at half the width, using integer
                            // division. The block starts at half the spare height, and each y is a
                            // line centre because LineAlignment is Center. Example: height 600 and
                            // 3 lines of 15 px give totalHeight 45 and line centres at 277.5,
                            // 292.5 and 307.5.
                            float x = canvasWidth / 2;
                            float y = (canvasHeight - totalHeight) / 2;
                            float lineHeight = totalHeight / lines.Length;
                            foreach (string line in lines)
                            {
                                StringFormat sf = new StringFormat();
                                sf.LineAlignment = StringAlignment.Center;
                                sf.Alignment = StringAlignment.Center;
                                gfx.DrawString(line, drawFont, Brushes.Black, x, y, sf);
                                sf.Dispose();
                                y += lineHeight;
                            }
                            bmp.Save(responseImage);
                            drawFont.Dispose();
                            gfx.Dispose();
                            bmp.Dispose();
                        }
                    }
                    // Result blocks until the script's stdout has been read to its end.
                    writeMapnikOutputLog(mapnikStdOut.Result);

                    // The process stays registered in the table after it is disposed; only
                    // StopServer or a later request for the same caller removes or replaces it.
                    mapnikProc.WaitForExit();

                    // free ressources
                    mapnikProc.Dispose();
                    mapnikProc.Close();
                }
            }
            catch (Exception exc)
            {
                // Every exception ends as a one-element array holding a ReturnCode, which
                // asyncSendImageResponse forwards to the error callback.
                log.Fatal("Exception: " + exc.Message);
                return new Object[] {ReturnCode.Error(exc.Message)};
            }
            finally
            {
                log.Debug("Leave callMapnikProcess");
            }
            
            // imposmXmlFile is the style path given to the script, or null if the default was
            // used. asyncSendImageResponse inserts it into the XML as OsmFile.
            return new Object[] {responseImage, canvasWidth, canvasHeight, imposmXmlFile};
        }

        /// <summary>
        /// Sendet das erstellte Bild an den Callchain
        /// </summary>
        /// <param name="ar">The arguments to invoke the mapnik call - containing the calculation result</param>
        private void asyncSendImageResponse(IAsyncResult ar)
        {
            // Runs as the BeginInvoke completion on the worker's thread. It collects the worker's
            // result and dispatches to the image or error callback according to what the first
            // element holds.
            log.Debug("Enter asyncSendImageResponse");

            try
            {
                CallMapnikRendererWorkerProcess delegateProzess = (CallMapnikRendererWorkerProcess)ar.AsyncState;
                // EndInvoke returns the worker's array. An exception escaping the worker would be
                // rethrown here and reach the catch below.
                object[] results = delegateProzess.EndInvoke(ar);
                log.Info("EndInvoke: response async mapnik renderer process");

                if(results == null)
                {
                    InvokeErrorCallback("Fehler im Mapnik Renderprozess: Keine gültige Rückantwort vom Interpreterprozess.");
                    return;
                }
                else if (results[0] == null)
                {
                    // No image was rendered, because a TEXT style file was missing, so the image
                    // callback receives null for both the image and the XML. A null caller throws
                    // here and is then reported through the error callback.
                    m_theCaller.GetType().InvokeMember(m_gpsImageCallbackName, BindingFlags.InvokeMethod, null, m_theCaller, new object[] { null, m_theCallersData, null });
                    return;
                }
                else if (results[0]  is ReturnCode)
                {
                    // Rückgabe einer Fehlermeldung (deren Aufrufer) an den GPS-Client (bzw bis dorthin hindurch)
                    InvokeErrorCallback((results[0] as ReturnCode).Messages);
                    return;
                }
                else
                {
                    // The PNG path chosen by callMapnikProcess. It exists only if the script, or
                    // the error drawing, actually wrote it.
                    FileInfo fi = new FileInfo((string)results[0]);

                    if (fi.Exists)
                    {
                        // Image.FromFile keeps the file locked until it is disposed. The image is
                        // therefore copied into a new Bitmap of the requested size and disposed
                        // before File.Delete runs, also when the callback throws. Ownership of
                        // drawImg passes to the client callback.
                        using (Image oImg = Image.FromFile(fi.FullName))
                            if (oImg != null)
                            {
                                log.Info("Bild erhalten: " + fi.Name);
                                if (m_theCaller != null && m_gpsImageCallbackName != null)
                                {
                                    string xmlDoc = m_xmlDocument;

                                    // Inserted just before the closing tag of the root element
                                    // that setCopyRightResponse writes, for example
                                    // <OsmFile>osm_mapnik\osm-imposm3_a.xml</OsmFile>. The is
                                    // string test also rules out null.
                                    if (results[3] != null && xmlDoc is string)
                                    {
                                        int xmlFenceIndex = xmlDoc.IndexOf("</CaltaZoBackgroundProvider>");
                                        if (xmlFenceIndex != -1)
                                            xmlDoc = xmlDoc.Insert(xmlFenceIndex, "<OsmFile>" + results[3]?.ToString() + "</OsmFile>");
                                    }

                                    // Da das Bild vom Mapnik-Script wieder gelöscht wird können wir in diesem Prozess ein Handle auf das Image halten.
                                    // Um zu vermeiden, dass der Returnwert eine SharedBitmap ist ... 
                                    Bitmap drawImg = new Bitmap(oImg, new Size((int)results[1], (int)results[2]));
                                    if (m_layerList.Contains("TEXT"))
                                    { // es wird nur ein Text-Hintergrundbild benötigt
                                        // Only the exact colour (255, 255, 250) becomes
                                        // transparent, so a text-only image can be laid over
                                        // another background.
                                        drawImg.MakeTransparent(Color.FromArgb(255, 255, 250));
                                    }                            

                                    // The client receives the bitmap, its user data and the XML,
                                    // which carries the OsmFile element when a style file was
                                    // used.
                                    m_theCaller.GetType().InvokeMember(m_gpsImageCallbackName, BindingFlags.InvokeMethod, null, m_theCaller, new object[] { drawImg, m_theCallersData, xmlDoc });
                                }
                            }
                    
                        // Das ausgelesene Bild wieder löschen.
                        File.Delete((string)results[0]);
                    }
                    else
                    {
                        // Reached when the script wrote neither an image nor any stderr output.
                        InvokeErrorCallback("File does not exist: " + fi.FullName);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure while loading, resizing or calling back ends up in the client's
                // error callback with the exception message.
                InvokeErrorCallback(ex.Message);
            }
        }

        private void writeMapnikErrorLog(string errorText)
        {
            if (errorText != null && 0 < errorText.Length)
                log.Error("Mapnik ERROR: " + errorText);
        }

        private void writeMapnikOutputLog(string outputText)
        {
            if (outputText != null && 0 < outputText.Length)
                log.Info("Mapnik OUT: " + outputText);
        }

        /// <summary>
        /// Without a zone, the zone is taken from the millions of the west easting, and the same
        /// zone is then stripped from east. Example: west 32512345.67 gives zone 32 and 512345.67,
        /// and east 32598765.43 becomes 598765.43; north and south are only rounded.
        /// </summary>
        private void computeRequestKoordinateAndProj(int? utmZone, double utmWest, double utmSouth, double utmEast, double utmNorth, out string projection, out string requestBBox)
        {
            log.Debug("ENTER computeRequestKoordinateAndProj");

            if (utmZone == null)
                utmZone = (int)Math.Floor(utmWest / 1000000);//  das Zone muss nach UTM transformiert werden// in http://de.wikipedia.org/wiki/Universale_Transversale_Mercatorprojektion
            log.Debug("utmZone: " + utmZone.Value.ToString());

            double westUtmMF    = Math.Round(utmWest  - (utmZone.Value*1000000), 2);
            double southUtmMF   = Math.Round(utmSouth, 2);

            double eastUtmMF    = Math.Round(utmEast  - (utmZone.Value*1000000), 2);
            double northUtmMF   = Math.Round(utmNorth, 2);

            requestBBox = String.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:F2}, {1:F2}, {2:F2}, {3:F2}", westUtmMF, southUtmMF, eastUtmMF, northUtmMF);
            // For zone 32 this gives "+proj=utm +zone=32 +ellps=GRS80 +datum=WGS84 +over".
            projection = "+proj=utm +zone=" + utmZone.Value.ToString() + " +ellps=GRS80 +datum=WGS84 +over";
        }

        /// <summary>
        /// Returns a directory which exists and is always writable ...  %TEMP
        /// </summary>
        /// <returns></returns>
        private string computeMapnikImagePath()
        {
            // Tries TEMP first, then TMP. If neither is set it logs an error and returns null,
            // which callMapnikProcess concatenates into the image path as it is.
            log.Debug("ENTER computeMapnikImagePath");

            // %TEMP% ...
            string tempPath = Environment.GetEnvironmentVariable("TEMP");
            if( tempPath != null && tempPath.Length>0 )
                return tempPath;
            
            // %TMP% ...
            tempPath = Environment.GetEnvironmentVariable("TMP");
            if( tempPath != null && tempPath.Length>0 )
            {
                log.Info("Umgebungsvariable %TMP% '" + tempPath + "' gefunden.");
                return tempPath;
            }

            log.Error("ERROR: Tempverzeichnis kann nicht bestimmt werden [%TEMP% oder %TMP% nicht gesetzt]");
            return null;
        }

        private void setCopyRightResponse()
        {
            // A failure anywhere in the build is swallowed and leaves the previous m_xmlDocument
            // in place.
            try
            {
                // Concatenating onto null starts from an empty string. The document is built in a
                // local and then stored whole, so a callback never reads a half-built one.
                string xmlDocument = null;
                SoldeVex.Utilities.XmlStringWriter xmlWriter = new SoldeVex.Utilities.XmlStringWriter("ISO-8859-1");

                xmlDocument += xmlWriter.InitialString;
                // asyncSendImageResponse finds the closing tag of this root element by its literal
                // text in order to insert OsmFile, so the two names must stay the same.
                xmlDocument += xmlWriter.OpenTag("CaltaZoBackgroundProvider");

                // Result 0 is written unconditionally, since this document is produced before the
                // render outcome is known.
                xmlDocument += xmlWriter.InlineTag("Result", 0);
                xmlDocument += xmlWriter.OpenTag("Copyright");

                // Screen lines wrap the site link in braces; Printer lines below carry plain text
                // only.
                xmlDocument += xmlWriter.OpenTag("Screen");
                xmlDocument += xmlWriter.InlineTag("line", "Local PostgreSQL/PostGIS Database (Mapnik)");
                xmlDocument += xmlWriter.InlineTag("line", "Data: (C) {OpenStreetMap{http://www.openstreetmap.com}} contributors");
                xmlDocument += xmlWriter.InlineTag("line", "Level: NASA SRTM V2, PD License");
                xmlDocument += xmlWriter.CloseTag();

                xmlDocument += xmlWriter.OpenTag("Printer");
                xmlDocument += xmlWriter.InlineTag("line", "Local PostgreSQL/PostGIS Database (Mapnik)");
                xmlDocument += xmlWriter.InlineTag("line", "Data: (C) OpenStreetMap contributors");
                xmlDocument += xmlWriter.InlineTag("line", "Level: NASA SRTM V2, PD License");
                xmlDocument += xmlWriter.CloseTag();

                xmlDocument += xmlWriter.CloseTag();
                xmlDocument += xmlWriter.CloseTag();
                m_xmlDocument = xmlDocument;
            }
            catch { }
        }

        /// <summary>
        /// Wraps one message into an array, so that the error callback always receives a string
        /// array.
        /// </summary>
        public void InvokeErrorCallback(string message)
        {
            InvokeErrorCallback(new string[] { message });
        }

        /// <summary>
        /// Rückgabe einer Fehlermeldung (deren Aufrufer) an den GPS-Client (bzw bis dorthin hindurch)
        /// </summary>
        /// <param name="messages">die Messages</param>
        public void InvokeErrorCallback(string[] messages)
        {
            if (messages != null)
            {
                foreach (string message in messages)
                    log.Error(message);

                try
                {
                    if (m_theCaller != null && m_gpsErrorCallbackName != null)
                        m_theCaller.GetType().InvokeMember(m_gpsErrorCallbackName, BindingFlags.InvokeMethod, null, m_theCaller, new object[] { m_theCallersData, m_xmlDocument, messages });
                }
                catch (Exception ex)
                {
                    // Failures inside the client's error callback are only logged, so
                    // asyncSendImageResponse's catch is never re-entered from here.
                    log.Warn(ex);
                }
            }
            else
            {
                log.Error("InvokeErrorCallback reports a call with invalid arguments (null)");
            }
        }

    }
}
