// Stand-in for the plug-in API that the CaltaZo host ships (CaltaZo is not part of this project).
using System;

namespace SoldeVex.CaltaZo
{
  public class GpsTrackpoint : GpsPoint
  {
    public GpsTrack Track;
    public DateTime? DateTimeUTC;
    /// <summary>
    /// The speed as written in the file; the track's VelocityFaktorKmh turns it into km/h.
    /// </summary>
    public string Velocity;
  }
}
