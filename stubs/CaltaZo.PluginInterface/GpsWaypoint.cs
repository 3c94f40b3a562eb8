// Stand-in for the plug-in API that the CaltaZo host ships (CaltaZo is not part of this project).
using System;

namespace SoldeVex.CaltaZo
{
  public class GpsWaypoint : GpsPoint
  {
    public string Name;
    public string Cmt;
    public string Desc;
    public DateTime? DateTimeUTC;
  }
}
