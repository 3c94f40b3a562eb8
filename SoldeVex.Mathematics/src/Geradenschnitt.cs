using System;

namespace SoldeVex.Mathematics
{
  /// <summary>
  /// Intersects two lines, each given by the first two points of its array.
  /// </summary>
  public class Geradenschnitt
  {
    public Geradenschnitt(Coordinates[] line1, Coordinates[] line2)
    {
      m_line1 = line1;
      m_line2 = line2;
    }

    private Coordinates m_results = null;
      
    private readonly Coordinates[] m_line1;
    private readonly Coordinates[] m_line2;

    public Coordinates Results
    {
      get
      {
        return m_results;
      }
    }

    public bool Execute()
    {
      try
      {
        double dy1 = m_line1[1].Y - m_line1[0].Y;
        double dx1 = m_line1[1].X - m_line1[0].X;

        double dy2 = m_line2[1].Y - m_line2[0].Y;
        double dx2 = m_line2[1].X - m_line2[0].X;

        // A line of constant Y cannot be written as X = x0 + t·Y: it meets the other line where
        // that one reaches its Y, and two such lines are parallel.
        if (Math.Abs(dy1) < 0.00000001) // If it's zero or close to
        {
          if (Math.Abs(dy2) < 0.00000001)
            return false;
          m_results = new Coordinates(m_line1[0].Y, m_line2[0].X + dx2 / dy2 * (m_line1[0].Y - m_line2[0].Y));
          return true;
        }

        double tana = dx1 / dy1; // tan of the angle of first line

        if (Math.Abs(dy2) < 0.00000001) // If it's zero or close to
        {
          m_results = new Coordinates(m_line2[0].Y, m_line1[0].X + tana * (m_line2[0].Y - m_line1[0].Y));
          return true;
        }

        double tanb = dx2 / dy2; // tan of the angle of second line


        double tan = tana - tanb;
        // Equal slopes mean parallel lines with no single intersection point.
        if (Math.Abs(tan) < 0.00000001) // If it's zero or close to
          return false;


        // xa and xb are the X values where each line meets Y = 0.
        double xa = m_line1[0].X - tana * m_line1[0].Y;
        double xb = m_line2[1].X - tanb * m_line2[1].Y;

        double x = xb - xa;

        double y = x / tan;

        double x2 = xa + tana * y;

        m_results = new Coordinates(y, x2);
        return true;
      }
      catch
      {
        return false;
      }

    }
  }
}
