// Stand-in for the plug-in API that the CaltaZo host ships (CaltaZo is not part of this project).
using System;
using System.Globalization;
using SoldeVex.Mathematics;

namespace SoldeVex.CaltaZo
{
  public static class GpsUtilities
  {
    /// <summary>
    /// The value with the given number of decimals and a decimal point.
    /// </summary>
    public static string ToDecimal(double value, int digits)
    {
      return value.ToString("F" + digits.ToString(), CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Distance in metres between two points of the document's coordinate system.
    /// </summary>
    public static double Distance(double y1, double x1, double y2, double x2)
    {
      return new Coordinates(y1, x1).HorizontalDistance(new Coordinates(y2, x2));
    }

    /// <summary>
    /// Distance in metres between two geographic positions on the mean earth sphere.
    /// </summary>
    public static double GreatCircleDistance(double lon1, double lat1, double lon2, double lat2)
    {
      double b1 = lat1 / Transformation.RHO, b2 = lat2 / Transformation.RHO, dl = (lon2 - lon1) / Transformation.RHO;
      double h = Math.Pow(Math.Sin((b2 - b1) / 2), 2) + Math.Cos(b1) * Math.Cos(b2) * Math.Pow(Math.Sin(dl / 2), 2);
      return 2 * Transformation.MittlererErdradius * 1000 * Math.Asin(Math.Min(1, Math.Sqrt(h)));
    }
  }
}
