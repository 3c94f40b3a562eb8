/*
 * Implements the ellipsoidal Lambert azimuthal equal-area formulas through the authalic latitude.
 * The constructor derives q_p, the centre's authalic latitude, the radius Rq and the factor D once
 * from GRS 80, and both directions reuse them together with Q. Output follows the package's order:
 * y is the easting, x the northing.
 */
using System;

namespace SoldeVex.Mathematics
{
  /// <summary>
  /// ETRS89 Lambert azimuthal equal-area, EPSG:3035: GRS 80, centre 52°N 10°E, false easting
  /// 4321000, false northing 3210000.
  /// </summary>
  public class TransformationLAEAEurope : Projection
  {
    private const double FalseEasting = 4321000, FalseNorthing = 3210000, Lon0 = 10;

    private readonly double m_qP, m_beta0, m_Rq, m_D;

    public TransformationLAEAEurope()
      : base("LAEA-Europe", "GRS 80")
    {
      double e = m_ellipsoid.e1, phi0 = 52 / Transformation.RHO;
      m_qP = Q(Math.PI / 2);
      m_beta0 = Math.Asin(Q(phi0) / m_qP);
      m_Rq = m_ellipsoid.a * Math.Sqrt(m_qP / 2);
      // D rescales easting against northing so that the scale stays true along the centre's
      // parallel.
      m_D = m_ellipsoid.a * Math.Cos(phi0) / Math.Sqrt(1 - e * e * Math.Sin(phi0) * Math.Sin(phi0)) / (m_Rq * Math.Cos(m_beta0));
    }

    public override void Transform(double l, double b)
    {
      // beta is the authalic latitude, Q(b) / q_p. At 52°N, 10°E the bracket becomes 2 and B
      // becomes Rq, so the point lands exactly on the false origin.
      double beta = Math.Asin(Q(b / Transformation.RHO) / m_qP), dl = (l - Lon0) / Transformation.RHO;
      double B = m_Rq * Math.Sqrt(2 / (1 + Math.Sin(m_beta0) * Math.Sin(beta) + Math.Cos(m_beta0) * Math.Cos(beta) * Math.Cos(dl)));
      y = FalseEasting + B * m_D * Math.Cos(beta) * Math.Sin(dl);
      x = FalseNorthing + B / m_D * (Math.Cos(m_beta0) * Math.Sin(beta) - Math.Sin(m_beta0) * Math.Cos(beta) * Math.Cos(dl));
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
      double dE = y - FalseEasting, dN = x - FalseNorthing;
      double rho = Math.Sqrt(dE / m_D * dE / m_D + m_D * dN * m_D * dN);
      // At the false origin rho is 0, which the division below cannot take, so the centre, 10°E
      // 52°N, is returned directly.
      if (rho == 0)
      {
        l = Lon0;
        b = 52;
        return;
      }
      // C is the angular distance from the centre. A rho beyond 2 · Rq puts the sine argument
      // above 1, and Math.Asin then yields NaN.
      double C = 2 * Math.Asin(rho / (2 * m_Rq));
      double beta = Math.Asin(Math.Cos(C) * Math.Sin(m_beta0) + m_D * dN * Math.Sin(C) * Math.Cos(m_beta0) / rho);
      l = Lon0 + Math.Atan2(dE * Math.Sin(C), m_D * rho * Math.Cos(m_beta0) * Math.Cos(C) - m_D * m_D * dN * Math.Sin(m_beta0) * Math.Sin(C)) * Transformation.RHO;
      // Latitude from the authalic latitude by iteration.
      double e = m_ellipsoid.e1, e2 = e * e, q = m_qP * Math.Sin(beta), phi = beta;
      // Ten fixed steps from beta, with no convergence test, turn the authalic latitude back into
      // the geodetic one.
      for (int i = 0; i < 10; i++)
      {
        double s = Math.Sin(phi), w = 1 - e2 * s * s;
        phi += w * w / (2 * Math.Cos(phi)) * (q / (1 - e2) - s / w + Math.Log((1 - e * s) / (1 + e * s)) / (2 * e));
      }
      b = phi * Transformation.RHO;
    }

    public override void Transform(int t, double y, double x, out double l, out double b)
    {
      Transform(y, x, out l, out b);
    }

    private double Q(double phi)
    {
      double e = m_ellipsoid.e1, s = Math.Sin(phi);
      return (1 - e * e) * (s / (1 - e * e * s * s) - Math.Log((1 - e * s) / (1 + e * s)) / (2 * e));
    }
  }
}
