using System.Drawing;

namespace SoldeVex.CaltaZo.DigitalElevation
{
	/// <summary>
	/// Contract for rendering contour lines of one map tile as an image.
	/// </summary>
	public interface ITalnoVio2
	{
		/// <summary>
		/// tileX and tileY are the tile's two grid coordinates at this zoom.
		/// </summary>
		Bitmap RetrieveContourLinesBitmap( int zoom, int tileX, int tileY, int iSmooth);
	}
}
