// Stand-in for the plug-in API that the CaltaZo host ships (CaltaZo is not part of this project).
namespace SoldeVex.CaltaZo
{
  public class GpsTrack
  {
    public int ID;
    public string Name;
    public GpsTrackpoint FirstTrackpoint;
    public double? VelocityFaktorKmh;

    /// <summary>
    /// Length in metres along the trackpoints, up to lastTrackpoint or, with null, to the end.
    /// </summary>
    public double GpsLength(GpsTrackpoint lastTrackpoint)
    {
      double length = 0;
      for (GpsTrackpoint p = FirstTrackpoint; p != null && p != lastTrackpoint && p.Next != null; p = (GpsTrackpoint)p.Next)
        length += GpsUtilities.GreatCircleDistance(p.Lon, p.Lat, p.Next.Lon, p.Next.Lat);
      return length;
    }
  }
}
