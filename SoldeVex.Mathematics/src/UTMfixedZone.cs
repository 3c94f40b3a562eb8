namespace SoldeVex.Mathematics
{
  /// <summary>
  /// UTM with the zone fixed, e.g. "UTM32": every point is projected into that zone.
  /// </summary>
  public class UTMfixedZone : UTM
  {
    private readonly int m_zone;

    public UTMfixedZone(string ellipsoidName, int zone)
      : base("UTM" + zone.ToString(), ellipsoidName)
    {
      m_zone = zone;
    }

    public override void Transform(double l, double b)
    {
      Transform(m_zone, l, b);
    }

    public override void Transform(double y, double x, out double l, out double b)
    {
      Transform(m_zone, y, x, out l, out b);
    }

    public override double ScaleAt(double y, double x)
    {
      double l, b, e, n, k;
      Transform(m_zone, y, x, out l, out b);
      Forward(m_zone, l, b, out e, out n, out k);
      return k;
    }
  }
}
