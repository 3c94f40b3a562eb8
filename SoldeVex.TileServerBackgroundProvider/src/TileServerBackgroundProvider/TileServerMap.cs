using System;

namespace SoldeVex.TileServerBackgroundProvider
{
	using Pair = SoldeVex.Utilities.Pair<string[], string[]>;

	public class TileServerMap
	{
		#region Members

		public string Url = null;

		#region Zoom

		public int ZoomLow = 0;

		public int ZoomHigh = 0;

		/// <summary>
		/// "3-17" sets ZoomLow 3 and ZoomHigh 17. Null, a single number, a non-integer or a
		/// negative bound such as "-1-5" (three tokens) leaves both unchanged.
		/// </summary>
		public void SetZoom(string zoom)
		{
			if (zoom != null)
			{
				string[] tokens = zoom.Split('-');
				int iZoomLow;
				int iZoomHigh;
				if (tokens.Length == 2 && int.TryParse(tokens[0], out iZoomLow) && int.TryParse(tokens[1], out iZoomHigh))
				{
					ZoomLow = iZoomLow;
					ZoomHigh = iZoomHigh;
				}
			}
		}

		public string Zoom
		{
			get
			{
				// Formats the stored range back, giving "0-0" before any successful SetZoom.
				return String.Format("{0}-{1}", ZoomLow, ZoomHigh);
			}
		}

		#endregion

		public int CaltaZoID = 0;

		public int CacheID = -1;

		public string Name = null;

		public int Keep = 0;

		public bool Order = true;

		public int Priority = 1;

		public bool IsBaseMap = true;

		public string GtsCache = null;

		public Pair Copyright = null;

		public bool UseOfflineOnly = false;
		#endregion
	}
}
