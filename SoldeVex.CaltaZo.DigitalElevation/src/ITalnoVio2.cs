using System.Drawing;

namespace SoldeVex.CaltaZo.DigitalElevation
{
	/// <summary>
	/// Contract for rendering contour lines of one map tile as an image.
	/// </summary>
	public interface ITalnoVio2
	{
		/// <summary>
		/// img0 and img1 are the tile's two grid coordinates at this zoom.
		/// </summary>
		Bitmap RetrieveContourLinesBitmap( int zoom, int img0, int img1, int iSmooth);
	}
}
