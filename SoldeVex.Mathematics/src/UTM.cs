/*
 * Projects geographic degrees to UTM with Krüger's series. The constructor derives the third
 * flattening, the rectifying radius A and the forward and inverse coefficients once. Forward
 * yields zone-local easting, northing and point scale; the zoned inverse strips the zone millions
 * and reverses the series. The overloads without a zone take it from the longitude or from the
 * easting's millions. Forward results go into the inherited y and x fields rather than being
 * returned.
 */
using System;

namespace SoldeVex.Mathematics
{
  /// <summary>
  /// Universal Transverse Mercator (Krüger series to n⁴). Y is the easting with the zone number in
  /// the millions (zone 32, easting 500000 gives 32500000), X the northing; south of the equator
  /// the northing stays negative, so the inverse needs no hemisphere.
  /// </summary>
  public class UTM : Projection
  {
    protected const double k0 = 0.9996;
    protected const double FalseEasting = 500000;

    private readonly double m_n, m_A;
    private readonly double[] m_alpha, m_beta;

    public UTM(string ellipsoidName)
      : this("UTM", ellipsoidName)
    {
    }

    protected UTM(string crsName, string ellipsoidName)
      : base(crsName, ellipsoidName)
    {
      double n = m_n = (m_ellipsoid.a - m_ellipsoid.b) / (m_ellipsoid.a + m_ellipsoid.b);
      double n2 = n * n, n3 = n2 * n, n4 = n3 * n;
      m_A = m_ellipsoid.a / (1 + n) * (1 + n2 / 4 + n4 / 64);
      m_alpha = new double[] { n / 2 - 2 * n2 / 3 + 5 * n3 / 16 + 41 * n4 / 180, 13 * n2 / 48 - 3 * n3 / 5 + 557 * n4 / 1440, 61 * n3 / 240 - 103 * n4 / 140, 49561 * n4 / 161280 };
      m_beta = new double[] { n / 2 - 2 * n2 / 3 + 37 * n3 / 96 - n4 / 360, n2 / 48 + n3 / 15 - 437 * n4 / 1440, 17 * n3 / 480 - 37 * n4 / 840, 4397 * n4 / 161280 };
    }

    /// <summary>
    /// The zone of a longitude in degrees, 1 to 60.
    /// </summary>
    public static int ZoneOf(double l)
    {
      // Longitude 11.5755 gives floor(191.5755 / 6) = 31, plus 1, which is zone 32. Longitude 180
      // gives 60 % 60 + 1 = 1.
      int t = (int)Math.Floor((l + 180) / 6) % 60 + 1;
      // Longitudes below −180 make the remainder negative: −186 gives −1 % 60 + 1 = 0, which is
      // wrapped to 60.
      return t < 1 ? t + 60 : t;
    }

    public override void Transform(double l, double b)
    {
      Transform(ZoneOf(l), l, b);
    }

    public override void Transform(string lon, string lat)
    {
      Transform(Degrees(lon), Degrees(lat));
    }

    public override void Transform(int t, double l, double b)
    {
      double k;
      // Sets the inherited zone field before projecting, so it reports the zone of the last
      // forward call.
      zone = t;
      Forward(t, l, b, out y, out x, out k);
      y += t * 1000000.0;
    }

    public override void Transform(double y, double x, out double l, out double b)
    {
      // Reads the zone from the easting's millions: 32690000 gives 32, and the inverse then runs
      // in zone 32.
      Transform((int)Math.Floor(y / 1000000), y, x, out l, out b);
    }

    public override void Transform(int t, double y, double x, out double l, out double b)
    {
      // The zone millions and the false easting come off before scaling by k0 · A. A negative eta
      // then means west of the central meridian, and a negative xi means south of the equator.
      double xi = x / (k0 * m_A), eta = (y - t * 1000000.0 - FalseEasting) / (k0 * m_A);
      double xi1 = xi, eta1 = eta;
      for (int j = 1; j <= 4; j++)
      {
        xi1 -= m_beta[j - 1] * Math.Sin(2 * j * xi) * Math.Cosh(2 * j * eta);
        eta1 -= m_beta[j - 1] * Math.Cos(2 * j * xi) * Math.Sinh(2 * j * eta);
      }
      double tau1 = Math.Sin(xi1) / Math.Sqrt(Math.Sinh(eta1) * Math.Sinh(eta1) + Math.Cos(xi1) * Math.Cos(xi1));
      // Newton's method for tan(latitude) from tan(conformal latitude).
      double e = m_ellipsoid.e1, e2 = e * e, tau = tau1;
      // Six fixed Newton steps, without a convergence test, starting from the conformal value
      // tau1.
      for (int i = 0; i < 6; i++)
      {
        double sigma = Math.Sinh(e * Atanh(e * tau / Math.Sqrt(1 + tau * tau)));
        double tauI = tau * Math.Sqrt(1 + sigma * sigma) - sigma * Math.Sqrt(1 + tau * tau);
        tau += (tau1 - tauI) / ((1 - e2) * Math.Sqrt(1 + tauI * tauI) * Math.Sqrt(1 + tau * tau) / (1 + (1 - e2) * tau * tau));
      }
      b = Math.Atan(tau) * Transformation.RHO;
      l = CentralMeridian(t) + Math.Atan2(Math.Sinh(eta1), Math.Cos(xi1)) * Transformation.RHO;
    }

    public override double ScaleAt(Coordinates coordinates)
    {
      return ScaleAt(coordinates.Y, coordinates.X);
    }

    public override double ScaleAt(double y, double x)
    {
      double l, b, e, n, k;
      // Gets the point scale by a round trip: inverse to degrees in the easting's zone, then
      // Forward for k.
      int t = (int)Math.Floor(y / 1000000);
      Transform(t, y, x, out l, out b);
      Forward(t, l, b, out e, out n, out k);
      return k;
    }

    /// <summary>
    /// Easting (without the zone), northing and point scale factor in zone t.
    /// </summary>
    protected void Forward(int t, double l, double b, out double easting, out double northing, out double k)
    {
      double phi = b / Transformation.RHO, dl = (l - CentralMeridian(t)) / Transformation.RHO;
      double e = m_ellipsoid.e1;
      // tq is the tangent of the conformal latitude. The loop then adds the α corrections to xi
      // and eta and collects sigma and tau for the scale.
      double tq = Math.Sinh(Atanh(Math.Sin(phi)) - e * Atanh(e * Math.Sin(phi)));
      double xi1 = Math.Atan2(tq, Math.Cos(dl)), eta1 = Atanh(Math.Sin(dl) / Math.Sqrt(1 + tq * tq));
      double xi = xi1, eta = eta1, sigma = 1, tau = 0;
      for (int j = 1; j <= 4; j++)
      {
        double a = m_alpha[j - 1];
        xi += a * Math.Sin(2 * j * xi1) * Math.Cosh(2 * j * eta1);
        eta += a * Math.Cos(2 * j * xi1) * Math.Sinh(2 * j * eta1);
        sigma += 2 * j * a * Math.Cos(2 * j * xi1) * Math.Cosh(2 * j * eta1);
        tau += 2 * j * a * Math.Sin(2 * j * xi1) * Math.Sinh(2 * j * eta1);
      }
      easting = FalseEasting + k0 * m_A * eta;
      northing = k0 * m_A * xi;
      double tanPhi = (1 - m_n) / (1 + m_n) * Math.Tan(phi);
      // On the central meridian at the equator this gives k0, 0.9996, up to the series'
      // truncation.
      k = k0 * m_A / m_ellipsoid.a * Math.Sqrt((1 + tanPhi * tanPhi) * (sigma * sigma + tau * tau) / (tq * tq + Math.Cos(dl) * Math.Cos(dl)));
    }

    protected static double CentralMeridian(int t)
    {
      // Zone 32 gives 32 · 6 − 183 = 9°E, the middle of its 6° band.
      return t * 6 - 183;
    }

    /// <summary>
    /// Decimal degrees ("8.5") or D°M'S" text.
    /// </summary>
    protected static double Degrees(string text)
    {
      double value;
      // Only text containing a degree sign is tried as degrees, minutes and seconds. When
      // GMSToGrad fails or there is no sign, the text is read as a plain number.
      if (text != null && text.Contains("°") && GeoCoordinates.GMSToGrad(text, out value))
        return value;
      return Converts.ToDouble(text);
    }

    private static double Atanh(double x)
    {
      return 0.5 * Math.Log((1 + x) / (1 - x));
    }
  }
}
