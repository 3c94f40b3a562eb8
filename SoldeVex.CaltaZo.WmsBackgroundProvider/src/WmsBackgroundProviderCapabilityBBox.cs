namespace SoldeVex.CaltaZo.WmsBackgroundProvider
{
	/// <summary>
	/// A bounding box as the capabilities give it, with its SRS (null for LatLonBoundingBox).
	/// </summary>
	public class WmsBackgroundProviderCapabilityBBox
	{
		public string minx = null;
		public string miny = null;
		public string maxx = null;
		public string maxy = null;
		public string epsg = null;
	}
}
