/*
 * Draws background images from 256-pixel web-map tiles of the configured maps. Render turns the
 * projected extent into a longitude/latitude box and picks a zoom per chosen map. It fetches each
 * tile through Tile from the cache folder, the tile server or the elevation manager, stitches the
 * tiles into a block and draws it onto the canvas through three projected corners. It then updates
 * the statistics and builds the response XML. The synchronous, thread-pool and printer entry
 * points all go through Render; callbacks must be set before an asynchronous request, or its
 * result is dropped.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml;

using SoldeVex.CaltaZo.GpsBackground;
using SoldeVex.Mathematics;
using SoldeVex.Utilities;
using SoldeVex.Windows.Utilities;

namespace SoldeVex.TileServerBackgroundProvider
{
	/// <summary>
	/// Hintergrundbilder aus den Kacheln der Tileserver in TileServerConfiguration.xml, online oder aus dem Cache.
	/// </summary>
	[ComVisible(false), Guid("B198D0EE-241D-4AD6-A291-D0BC9AC23A24")]
	public class TileServerBackgroundProviderNC : IGpsBackgroundProvider, IGpsBackgroundProviderAsync, IGpsBackgroundProviderPrintAware, IGpsBackgroundProviderAdditionalData, IGpsBackgroundProviderAutoSave, IGpsProgramInformation
	{
		#region Members

		private static readonly log4net.ILog log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		public const string ImplementedCategoriesGuid = "{8422AF4F-C66A-43e0-A7E1-1D50F631661A}";

		private readonly TileServerConfiguration m_configuration = new TileServerConfiguration();
		/// <summary>
		/// All maps of every configured list in one flat list. It also serves as the lock object
		/// for creating the elevation manager.
		/// </summary>
		private readonly List<TileServerMap> m_maps = new List<TileServerMap>();
		private readonly string m_cacheDirectory;
		/// <summary>
		/// Holds CaltaZoID values, not positions in m_maps; IDs that match no map are simply not
		/// drawn.
		/// </summary>
		private List<int> m_selected = new List<int>();
		private bool m_online = true;
		/// <summary>
		/// Both flags are raised together when the dialog ends with OK, and each is cleared
		/// separately, by GpsIgnoreChanges and GpsIgnoreAutoSave.
		/// </summary>
		private bool m_pendingChanges = false;
		private bool m_pendingAutoSave = false;
		/// <summary>
		/// Only "EPSG:3857" changes the rendering; every other name renders through UTM.
		/// </summary>
		private string m_crsName = "UTM";
		private string m_registryName = "CaltaZo";
		/// <summary>
		/// One target serves both callbacks: whichever of GpsSetImageCallback and
		/// GpsSetErrorCallback runs last decides on which object both are invoked.
		/// </summary>
		private object m_theCaller = null;
		private string m_imageCallbackName = null;
		private string m_errorCallbackName = null;
		private TileServerElevationManager m_elevationManager = null;

		/// <summary>
		/// Tiles of the last extent (from the cache, from the server, from TalnoVio) and their totals.
		/// </summary>
		private readonly int[] m_statistics = { -1, -1, -1, 0, 0, 0 };

		#endregion

		#region Constructor

		public TileServerBackgroundProviderNC()
		{
			// A missing entry, or a value of another type, leaves the map list empty because of
			// the as cast.
			List<TileServerMap[]> lists = m_configuration.GetValue("Maps", null) as List<TileServerMap[]>;
			if (lists != null)
				foreach (TileServerMap[] list in lists)
					m_maps.AddRange(list);
			m_cacheDirectory = (string)m_configuration.GetValue("CALTAZO_GTS_CACHE", Path.Combine(Path.GetTempPath(), "CaltaZoGtsCache"));
			if (m_maps.Count > 0)
				m_selected.Add(m_maps[0].CaltaZoID);
		}

		#endregion

		#region Tiles

		public static int TileX(double lon, int zoom)
		{
			// Longitude 11.5755 at zoom 10 gives 191.5755 / 360 · 1024 ≈ 544.9, which is tile 544.
			// Longitude 180 gives 1024, clamped to 1023.
			return Math.Max(0, Math.Min((1 << zoom) - 1, (int)Math.Floor((lon + 180) / 360 * (1 << zoom))));
		}

		public static int TileY(double lat, int zoom)
		{
			double b = lat / Transformation.RHO;
			// Web-Mercator row counted from the north. Latitude 48.1374 at zoom 10 gives about
			// 355.4, which is row 355; rows beyond the range clamp to 0 or 2^zoom − 1.
			return Math.Max(0, Math.Min((1 << zoom) - 1, (int)Math.Floor((1 - Math.Log(Math.Tan(b) + 1 / Math.Cos(b)) / Math.PI) / 2 * (1 << zoom))));
		}

		public static double TileLon(int x, int zoom)
		{
			// West edge of column x. Passing x + 1 yields a tile's east edge, and TileLat(y + 1)
			// likewise yields its south edge.
			return x * 360.0 / (1 << zoom) - 180;
		}

		public static double TileLat(int y, int zoom)
		{
			return Math.Atan(Math.Sinh(Math.PI * (1 - 2.0 * y / (1 << zoom)))) * Transformation.RHO;
		}

		/// <summary>
		/// The zoom whose tiles show metresPerPixel at the latitude, within the map's zoom range.
		/// </summary>
		public static int Zoom(TileServerMap map, double metresPerPixel, double lat)
		{
			// 2π · 6378137 ≈ 40075017 m is the equator's length, spread over 256 · 2^zoom pixels
			// and shrunk by cos(lat). At 10 m per pixel and 48° this gives log2(10475) ≈ 13.35,
			// rounded to 13 and then clamped to the map's range.
			double zoom = Math.Log(2 * Math.PI * 6378137 * Math.Cos(lat / Transformation.RHO) / (256 * metresPerPixel), 2);
			return Math.Max(map.ZoomLow, Math.Min(map.ZoomHigh, (int)Math.Round(zoom)));
		}

		private TileServerMap[] SelectedMaps
		{
			get
			{
				// Base maps first, then the overlays by priority.
				return m_maps.Where(m => m_selected.Contains(m.CaltaZoID)).OrderBy(m => m.IsBaseMap ? 0 : 1).ThenBy(m => m.IsBaseMap ? 0 : m.Priority).ToArray();
			}
		}

		/// <summary>
		/// A tile from the cache or, online, from the map's URL (then kept in the cache); a map whose
		/// URL names TalnoVio takes it from the elevation manager. Null where there is none.
		/// </summary>
		private Image Tile(TileServerMap map, int zoom, int x, int y, int[] counts)
		{
			// A URL naming TalnoVio is not a tile address. The tile comes from the elevation
			// manager, is counted in counts[2] and never touches the cache.
			if (map.Url.Contains("TalnoVio"))
			{
				// Renders can run on several pool threads at once, so the lock lets only one of
				// them create and connect the manager.
				lock (m_maps)
				{
					if (m_elevationManager == null)
					{
						m_elevationManager = new TileServerElevationManager();
						m_elevationManager.Connect();
					}
				}
				counts[2]++;
				return map.Url.Contains("contours") ? m_elevationManager.RetrieveContourLinesBitmap(zoom, x, y) : m_elevationManager.RetrieveHillshadedBitmap(zoom, x, y);
			}
			// Order false counts the rows from the bottom (TMS).
			int row = map.Order ? y : (1 << zoom) - 1 - y;
			// Cache path: the cache folder, then CacheID (or CaltaZoID when CacheID is negative),
			// zoom, column and the server row. For example, zoom 10 and y 355 with Order false
			// store row 1023 − 355 = 668.
			string file = Path.Combine(m_cacheDirectory, (map.CacheID < 0 ? map.CaltaZoID : map.CacheID).ToString(), zoom.ToString(), x.ToString(), row + ".png");
			// A cached file is used when offline, when Keep is 0 or less, or when the file is
			// younger than Keep days. Online, an older file is fetched again.
			if (File.Exists(file) && (!m_online || map.Keep <= 0 || File.GetLastWriteTime(file) > DateTime.Now.AddDays(-map.Keep)))
			{
				counts[0]++;
				// The bytes are read first, so the cached file is already closed when the image is
				// decoded.
				return Image.FromStream(new MemoryStream(File.ReadAllBytes(file)));
			}
			// Offline, or for a map restricted to offline use, a tile not served from the cache
			// leaves its square empty.
			if (!m_online || map.UseOfflineOnly)
				return null;
			HttpWebRequest request = (HttpWebRequest)WebRequest.Create(map.Url.Replace("{z}", zoom.ToString()).Replace("{x}", x.ToString()).Replace("{y}", row.ToString()));
			request.UserAgent = HistoryOfTileServerBackgroundProvider.UserAgent;
			MemoryStream bytes = new MemoryStream();
			// A failing request throws out of Tile and ends the whole render.
			using (WebResponse response = request.GetResponse())
				response.GetResponseStream().CopyTo(bytes);
			Directory.CreateDirectory(Path.GetDirectoryName(file));
			File.WriteAllBytes(file, bytes.ToArray());
			counts[1]++;
			return Image.FromStream(bytes);
		}

		/// <summary>
		/// The image of the extent: each chosen map's tiles at the zoom that fits the canvas, drawn
		/// through the corners of their block. xmlDocument gets Result 0 and the maps' copyright lines.
		/// </summary>
		private Image Render(int canvasWidth, int canvasHeight, object utmZone, double utmNorth, double utmWest, double utmSouth, double utmEast, out string xmlDocument)
		{
			Projection projection = Projection.Create(m_crsName == "EPSG:3857" ? "EPSG:3857" : "UTM");
			// An int zone wins. Otherwise the zone is the millions of the west easting, so
			// 32450000 gives 32; EPSG:3857 ignores the zone.
			int zone = utmZone is int ? (int)utmZone : (int)Math.Floor(utmWest / 1000000);
			List<double[]> corners = new List<double[]>();
			// Nine sample points (corners, edge midpoints and centre). The projected extent is not
			// a longitude/latitude rectangle, so its box is taken over all nine.
			foreach (double y in new[] { utmWest, (utmWest + utmEast) / 2, utmEast })
				foreach (double x in new[] { utmSouth, (utmSouth + utmNorth) / 2, utmNorth })
				{
					double l, b;
					projection.Transform(zone, y, x, out l, out b);
					corners.Add(new[] { l, b });
				}
			double lonMin = corners.Min(c => c[0]), lonMax = corners.Max(c => c[0]), latMin = corners.Min(c => c[1]), latMax = corners.Max(c => c[1]);
			// Projected metres per pixel; in EPSG:3857 they are stretched by 1/cos(latitude).
			double metresPerPixel = (utmEast - utmWest) / canvasWidth * (m_crsName == "EPSG:3857" ? Math.Cos((latMin + latMax) / 2 / Transformation.RHO) : 1);
			// Projects a geographic point and scales it linearly into the extent. Canvas y grows
			// downward, hence utmNorth minus the northing, so the north-west corner maps to (0,
			// 0).
			Func<double, double, PointF> toCanvas = (l, b) =>
			{
				projection.Transform(zone, l, b);
				return new PointF((float)((projection.Y - utmWest) / (utmEast - utmWest) * canvasWidth), (float)((utmNorth - projection.X) / (utmNorth - utmSouth) * canvasHeight));
			};

			int[] counts = new int[3];
			List<TileServerMap> drawn = new List<TileServerMap>();
			// Maps are drawn in SelectedMaps order onto one canvas, so overlays land on top of
			// base maps.
			Bitmap image = new Bitmap(canvasWidth, canvasHeight);
			using (Graphics graphics = Graphics.FromImage(image))
			{
				foreach (TileServerMap map in SelectedMaps)
				{
					int zoom = Zoom(map, metresPerPixel, (latMin + latMax) / 2);
					int x0 = TileX(lonMin, zoom), x1 = TileX(lonMax, zoom), y0 = TileY(latMax, zoom), y1 = TileY(latMin, zoom);
					// More than 400 tiles, for example 21 × 20 = 420, abort the whole render with
					// an exception instead of drawing.
					if ((x1 - x0 + 1) * (y1 - y0 + 1) > 400)
						throw new Exception("Zu viele Kacheln für " + map.Name + " in Zoomstufe " + zoom);
					using (Bitmap block = new Bitmap((x1 - x0 + 1) * 256, (y1 - y0 + 1) * 256))
					{
						using (Graphics g = Graphics.FromImage(block))
							for (int x = x0; x <= x1; x++)
								for (int y = y0; y <= y1; y++)
									using (Image tile = Tile(map, zoom, x, y, counts))
										if (tile != null)
											g.DrawImage(tile, (x - x0) * 256, (y - y0) * 256, 256, 256);
						// The three points are the destination's upper-left, upper-right and
						// lower-left corners: the block's north-west, north-east and south-west
						// tile corners projected onto the canvas. The block is thus scaled and
						// sheared into the projected grid.
						graphics.DrawImage(block, new[] { toCanvas(TileLon(x0, zoom), TileLat(y0, zoom)), toCanvas(TileLon(x1 + 1, zoom), TileLat(y0, zoom)), toCanvas(TileLon(x0, zoom), TileLat(y1 + 1, zoom)) });
					}
					drawn.Add(map);
				}
			}
			// Reached only when the render completes. Under the lock, slots 0 to 2 take this
			// render's counts, and slots 3 to 5 add them up.
			lock (m_statistics)
				for (int i = 0; i < 3; i++)
				{
					m_statistics[i] = counts[i];
					m_statistics[i + 3] += counts[i];
				}

			XmlStringWriter xmlWriter = new XmlStringWriter("ISO-8859-1");
			StringBuilder sb = new StringBuilder(xmlWriter.InitialString);
			sb.Append(xmlWriter.OpenTag("CaltaZoBackgroundProvider"));
			sb.Append(xmlWriter.InlineTag("Result", 0));
			sb.Append(xmlWriter.OpenTag("Copyright"));
			foreach (string screenOrPrinter in new[] { "Screen", "Printer" })
			{
				sb.Append(xmlWriter.OpenTag(screenOrPrinter));
				foreach (TileServerMap map in drawn.Where(m => m.Copyright != null))
					foreach (string line in screenOrPrinter == "Screen" ? map.Copyright.First : map.Copyright.Second)
						sb.Append(xmlWriter.InlineTag("line", line));
				sb.Append(xmlWriter.CloseTag());
			}
			sb.Append(xmlWriter.CloseTag());
			sb.Append(xmlWriter.CloseTag());
			xmlDocument = sb.ToString();
			return image;
		}

		#endregion

		#region IGpsBackgroundProvider

		Image IGpsBackgroundProvider.GpsGetBitmapExact(string xmlDocument, int hwnd, int canvasWidth, int canvasHeight, double utmNorth, double utmWest, double utmSouth, double utmEast)
		{
			// With no zone passed, Render takes it from the millions of utmWest.
			return Render(canvasWidth, canvasHeight, null, utmNorth, utmWest, utmSouth, utmEast, out xmlDocument);
		}

		/// <summary>
		/// Shows the map choice; OK takes the chosen maps and the online flag.
		/// </summary>
		string IGpsBackgroundProvider.GpsInitialize(int hwnd)
		{
			using (TileServerDlgParameters dlg = new TileServerDlgParameters())
			{
				dlg.GpsMaps = new List<TileServerMap[]> { m_maps.Where(m => m.IsBaseMap).ToArray(), m_maps.Where(m => !m.IsBaseMap).ToArray() };
				dlg.GpsBemerkungen = m_configuration.GetValue("Bemerkungen", new Hashtable()) as Hashtable;
				dlg.GpsSelectedMaps = SelectedMaps;
				dlg.GpsWorkOnline = m_online;
				dlg.GpsStatistik(m_statistics[0], m_statistics[1], m_statistics[2], m_statistics[3], m_statistics[4], m_statistics[5]);
				((IExtendedChild)dlg).RegistryEntry = new RegistryEntry(m_registryName);
				if (dlg.ShowDialog(new TemporaryOwner(hwnd)) == DialogResult.OK)
				{
					TileServerMap[] selected = dlg.GpsSelectedMaps;
					// Keeps the IDs of the chosen maps. A null choice empties the selection, so
					// later renders draw nothing.
					m_selected = selected == null ? new List<int>() : selected.Select(m => m.CaltaZoID).ToList();
					m_online = dlg.GpsWorkOnline;
					m_pendingChanges = m_pendingAutoSave = true;
				}
			}
			return XmlDocuments.MakeResponse();
		}

		/// <summary>
		/// Nothing runs between two requests.
		/// </summary>
		void IGpsBackgroundProvider.GpsStopServer()
		{
		}

		#endregion

		#region IGpsBackgroundProviderAsync

		void IGpsBackgroundProviderAsync.GpsSetImageCallback(object theCaller, string imageCallbackName)
		{
			m_theCaller = theCaller;
			m_imageCallbackName = imageCallbackName;
		}

		void IGpsBackgroundProviderAsync.GpsGetBitmapExactAsync(string xmlDocument, object userdata, int hwnd, int canvasWidth, int canvasHeight, double utmNorth, double utmWest, double utmSouth, double utmEast)
		{
			((IGpsBackgroundProviderAsync)this).GpsGetBitmapExactAsyncZ(xmlDocument, userdata, hwnd, canvasWidth, canvasHeight, null, utmNorth, utmWest, utmSouth, utmEast);
		}

		/// <summary>
		/// Renders on a worker thread; the image goes to the image callback, a failure to the error
		/// callback.
		/// </summary>
		void IGpsBackgroundProviderAsync.GpsGetBitmapExactAsyncZ(string xmlDocument, object userdata, int hwnd, int canvasWidth, int canvasHeight, object utmZone, double utmNorth, double utmWest, double utmSouth, double utmEast)
		{
			// Returns at once. The render and the reflection call to the image method run on a
			// pool thread, where the method receives image, userdata and response.
			ThreadPool.QueueUserWorkItem(state =>
			{
				string response = null;
				try
				{
					Image image = Render(canvasWidth, canvasHeight, utmZone, utmNorth, utmWest, utmSouth, utmEast, out response);
					// Without a target or an image method name, the image is dropped silently.
					if (m_theCaller != null && m_imageCallbackName != null)
						m_theCaller.GetType().InvokeMember(m_imageCallbackName, BindingFlags.InvokeMethod, null, m_theCaller, new object[] { image, userdata, response });
				}
				catch (Exception ex)
				{
					log.Error(ex);
					// response is still null when Render threw. InvokeMember wraps exceptions of
					// the image method in a TargetInvocationException, so the inner message is
					// what gets reported.
					if (m_theCaller != null && m_errorCallbackName != null)
						m_theCaller.GetType().InvokeMember(m_errorCallbackName, BindingFlags.InvokeMethod, null, m_theCaller, new object[] { userdata, response, new[] { (ex.InnerException ?? ex).Message } });
				}
			});
		}

		#endregion

		#region IGpsBackgroundProviderPrintAware

		void IGpsBackgroundProviderPrintAware.GpsSetErrorCallback(object theCaller, string errorCallbackName)
		{
			m_theCaller = theCaller;
			m_errorCallbackName = errorCallbackName;
		}

		/// <summary>
		/// Renders at once and writes "OK" and the image into userdata, an object[] of two.
		/// </summary>
		ReturnCode IGpsBackgroundProviderPrintAware.GpsGetPrinterBitmap(string xmlDocument, object userdata, int hwnd, int canvasWidth, int canvasHeight, int utmZone, double utmNorth, double utmWest, double utmSouth, double utmEast)
		{
			try
			{
				// userdata must be an object[] of at least two elements. Anything else throws here
				// and comes back as a failed ReturnCode.
				object[] result = (object[])userdata;
				result[1] = Render(canvasWidth, canvasHeight, utmZone, utmNorth, utmWest, utmSouth, utmEast, out xmlDocument);
				// Set after the image, so "OK" appears only when the render succeeded.
				result[0] = "OK";
				return ReturnCode.OK;
			}
			catch (Exception ex)
			{
				return new ReturnCode(ex);
			}
		}

		#endregion

		#region IGpsBackgroundProviderAdditionalData

		void IGpsBackgroundProviderAdditionalData.GpsSetNotificationCallback(object theCaller, string notificationCallbackName)
		{
		}

		/// <summary>
		/// &lt;TileServer online="true"&gt;&lt;maps&gt;1,8080&lt;/maps&gt;&lt;/TileServer&gt;: the chosen maps by CaltaZoID.
		/// </summary>
		string IGpsBackgroundProviderAdditionalData.GpsInitialXmlData
		{
			get
			{
				XmlStringWriter xmlWriter = new XmlStringWriter();
				return xmlWriter.OpenTag("TileServer", "online", m_online ? "true" : "false") + xmlWriter.InlineTag("maps", String.Join(",", m_selected)) + xmlWriter.CloseTag();
			}
			set
			{
				if (value == null)
					return;
				XmlDocument doc = new XmlDocument();
				doc.LoadXml(value);
				XmlNode node = doc.SelectSingleNode("TileServer");
				if (node != null)
				{
					// Online unless the attribute is exactly "false", so a missing attribute means
					// online.
					m_online = node.Attributes["online"] == null || node.Attributes["online"].Value != "false";
					XmlNode maps = node.SelectSingleNode("maps");
					// IDs are split at commas and spaces with empty entries dropped, so "1, 8080"
					// gives 1 and 8080. Without a maps element the selection is empty.
					m_selected = maps == null ? new List<int>() : maps.InnerText.Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(id => Str.ToInt32(id)).ToList();
				}
			}
		}

		void IGpsBackgroundProviderAdditionalData.GpsSetCoordinateSystemName(string crsName)
		{
			// Stored for the next Render, its only reader.
			m_crsName = crsName;
		}

		void IGpsBackgroundProviderAdditionalData.GpsSetRegistryName(string registryName)
		{
			m_registryName = registryName;
		}

		void IGpsBackgroundProviderAdditionalData.GpsIgnoreChanges()
		{
			m_pendingChanges = false;
		}

		bool IGpsBackgroundProviderAdditionalData.GpsPendingChanges
		{
			get { return m_pendingChanges; }
		}

		void IGpsBackgroundProviderAdditionalData.GpsSetAdditionalData(string xmlDocumentString)
		{
		}

		#endregion

		#region IGpsBackgroundProviderAutoSave

		void IGpsBackgroundProviderAutoSave.GpsIgnoreAutoSave()
		{
			m_pendingAutoSave = false;
		}

		bool IGpsBackgroundProviderAutoSave.GpsPendingAutoSave
		{
			get { return m_pendingAutoSave; }
		}

		#endregion

		#region IGpsProgramInformation

		/// <summary>
		/// Name, Guid, Description, Copyright and the tooltip: its "Typ:" line, then one line per
		/// chosen map.
		/// </summary>
		string IGpsProgramInformation.GpsXmlData
		{
			get
			{
				XmlStringWriter xmlWriter = new XmlStringWriter("ISO-8859-1");
				StringBuilder sb = new StringBuilder(xmlWriter.InitialString);
				sb.Append(xmlWriter.OpenTag("GpsBackgroundProvider", "nickname", "TileServer"));
				sb.Append(xmlWriter.InlineTag("Name", "TileServerBackgroundProviderNC"));
				sb.Append(xmlWriter.InlineTag("Guid", "B198D0EE-241D-4AD6-A291-D0BC9AC23A24"));
				sb.Append(xmlWriter.InlineTag("Description", "Karten aus den Kacheln von Tileservern."));
				sb.Append(xmlWriter.OpenTag("Copyright"));
				foreach (TileServerMap map in SelectedMaps.Where(m => m.Copyright != null))
					foreach (string line in map.Copyright.Second)
						sb.Append(xmlWriter.InlineTag("line", line));
				sb.Append(xmlWriter.CloseTag());
				sb.Append(xmlWriter.OpenTag("ToolTipText"));
				sb.Append(xmlWriter.InlineTag("line", "Angaben zum Hintergrundbild:"));
				sb.Append(xmlWriter.InlineTag("line", "Typ: Tileserver (" + (m_online ? "online" : "offline") + ")."));
				foreach (TileServerMap map in SelectedMaps)
					sb.Append(xmlWriter.InlineTag("line", map.Name));
				sb.Append(xmlWriter.CloseTag());
				sb.Append(xmlWriter.CloseTag());
				return sb.ToString();
			}
			set
			{
			}
		}

		#endregion
	}
}
