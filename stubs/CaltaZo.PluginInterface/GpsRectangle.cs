// Stand-in for the plug-in API that the CaltaZo host ships (CaltaZo is not part of this project).
namespace SoldeVex.CaltaZo
{
  /// <summary>
  /// Size of an extent in metres.
  /// </summary>
  public class GpsRectangle
  {
    public double Width;
    public double Height;
  }
}
