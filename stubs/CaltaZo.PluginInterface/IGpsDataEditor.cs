// Stand-in for the plug-in API that the CaltaZo host ships (CaltaZo is not part of this project).
using SoldeVex.Mathematics;

namespace SoldeVex.CaltaZo
{
  /// <summary>
  /// The open document: its coordinate system, map centre and scale.
  /// </summary>
  public interface IGpsDataEditor
  {
    /// <summary>
    /// A geographic position projected into the document's coordinate system.
    /// </summary>
    GpsPoint GpsPoint(double lon, double lat);
    Coordinates GpsCenter { get; set; }
    void GpsCenterAt(double lon, double lat);
    /// <summary>
    /// Width and height of the map canvas in metres.
    /// </summary>
    GpsRectangle GpsCurrentExtent { get; }
    /// <summary>
    /// The scale 1:n.
    /// </summary>
    int GpsScaleNumber { get; set; }
    void GpsRefreshBackground();
    void GpsRedraw();
    void GpsRefreshClientProfiles();
  }
}
