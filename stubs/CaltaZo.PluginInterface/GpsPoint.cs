// Stand-in for the plug-in API that the CaltaZo host ships (CaltaZo is not part of this project).
namespace SoldeVex.CaltaZo
{
  /// <summary>
  /// A point: X north and Y east in the document's coordinate system, and its geographic position.
  /// </summary>
  public class GpsPoint
  {
    public double X;
    public double Y;
    public double Lon;
    public double Lat;
    public GpsPoint Next;
  }
}
