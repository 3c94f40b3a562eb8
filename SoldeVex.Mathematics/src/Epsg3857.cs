/*
 * Projects longitude and latitude in degrees onto a sphere whose radius is the ellipsoid's
 * semi-major axis a, with y as easting and x as northing. The inverse uses the Gudermannian
 * function, and zone arguments are accepted and ignored.
 */
using System;

namespace SoldeVex.Mathematics
{
  /// <summary>
  /// Spherical (web) Mercator, EPSG:3857, on the ellipsoid's semi-major axis.
  /// </summary>
  public class Epsg3857 : Projection
  {
    public Epsg3857(string ellipsoidName)
      : base("EPSG:3857", ellipsoidName)
    {
    }

    public override void Transform(double l, double b)
    {
      // RHO turns degrees into radians by division. With a = 6378137, longitude 180 gives y = a ·
      // π ≈ 20037508 m.
      y = m_ellipsoid.a * l / Transformation.RHO;
      x = m_ellipsoid.a * Math.Log(Math.Tan(Math.PI / 4 + b / Transformation.RHO / 2));
    }

    public override void Transform(string lon, string lat)
    {
      Transform(Converts.ToDouble(lon), Converts.ToDouble(lat));
    }

    public override void Transform(int t, double l, double b)
    {
      Transform(l, b);
    }

    public override void Transform(double y, double x, out double l, out double b)
    {
      l = y / m_ellipsoid.a * Transformation.RHO;
      b = (2 * Math.Atan(Math.Exp(x / m_ellipsoid.a)) - Math.PI / 2) * Transformation.RHO;
    }

    public override void Transform(int t, double y, double x, out double l, out double b)
    {
      Transform(y, x, out l, out b);
    }

    public override double ScaleAt(Coordinates coordinates)
    {
      return ScaleAt(coordinates.Y, coordinates.X);
    }

    /// <summary>
    /// The Mercator scale 1/cos(latitude).
    /// </summary>
    public override double ScaleAt(double y, double x)
    {
      // x / a is the isometric latitude, and its cosh equals 1/cos(latitude), so no inverse
      // transformation is needed.
      return Math.Cosh(x / m_ellipsoid.a);
    }
  }
}
