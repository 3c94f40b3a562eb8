/*
 * Fits a straight line X = a + b·Y through the points by least squares, optionally weighted by P,
 * using Matrizen to build and solve the normal equations. It then computes Pearson's correlation
 * coefficient from the raw points on its own. Execute must run before any property is read; until
 * then they hold null or 0.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;

namespace SoldeVex.Mathematics
{
  public class LineareRegression
  {
    private readonly Coordinates[] m_coordinates;
    public LineareRegression(Coordinates[] coordinates)
      : this(coordinates, null)
    {
    }
    /// <summary>
    /// When non-null, the weighted Matrizen overloads are used instead of the unweighted ones.
    /// </summary>
    private readonly double[] m_P = null;

    private double[] m_results = null;
    private double   m_korrelationskoeffizient = 0;
    private double   m_summeVerbesserungsquadrate = 0;
    private double   m_kovarianzkoeffizient = 0;

    private double[] m_koeffizienten = null;

    public LineareRegression(Coordinates[] coordinates, double[] P)
    {
      m_coordinates = coordinates;
      m_P           = P;
    }

    public double[] Results
    {
      get
      {
        return m_results;
      }
    }
    public double[] Koeffizienten
    {
      get
      {
        return m_koeffizienten;
      }
    }

    public double Korrelationskoeffizient
    {
      get
      {
        return m_korrelationskoeffizient;
      }
    }
    public double SummeVerbesserungsquadrate
    {
      get
      {
        return m_summeVerbesserungsquadrate;
      }
    }

    public double Kovarianzkoeffizient
    {
      get
      {
        return m_kovarianzkoeffizient;
      }
    }

    public bool Execute()
    {
      // At least two points are needed; otherwise it returns false and Results stays null.
      if (m_coordinates != null && m_coordinates.Length > 1)
      {
        int anzPoints = m_coordinates.Length;
        m_results = new double[anzPoints];

        double[,] A = new double[anzPoints, 2];
        double[]  Y = new double[anzPoints];

        // Column 0 is the constant 1 for the intercept and column 1 is the east value, so point
        // (Y=3, X=3) gives row [1, 3] with observation 3.
        for (int i = 0; i < anzPoints; i++)
        {
          var coordinate = m_coordinates[i];
          A[i, 0] = 1;
          A[i, 1] = coordinate.Y;
          Y[i]    = coordinate.X;
        }

        double[,] ATA = m_P != null ? Matrizen.BildeATA(A, m_P, anzPoints, 2) : Matrizen.BildeATA(A, anzPoints, 2);
        double[]  ATY = m_P != null ? Matrizen.Multiply(A, m_P, Y, 2, anzPoints) : Matrizen.Multiply(A, Y, 2, anzPoints);

        // If this fails, Results keeps its zero-filled array and Koeffizienten stays null, but the
        // correlation is still computed below.
        if (Matrizen.CholeskyInverse(ATA, 2))
        {
          // ATA is used here as (AᵀA)⁻¹, so the product gives [a, b].
          double[] resultX = m_koeffizienten = Matrizen.Multiply(ATA, ATY, 2, 2);

          double summe = 0;

          for (int i = 0; i < anzPoints; i++)
          {
            double res    = m_results[i] = resultX[0] + resultX[1] * m_coordinates[i].Y;
            double tempRes= res - m_coordinates[i].X;

            summe += tempRes * tempRes;

          }

          // The off-diagonal term over the square root of the diagonals is the correlation between
          // the intercept and slope estimates.
          m_kovarianzkoeffizient        = ATA[0, 1] / Math.Sqrt(ATA[0, 0] * ATA[1, 1]);
          m_summeVerbesserungsquadrate  = summe;
        }

        // This part ignores the weights P, even when they are given.
        double mittelwertY  = 0;
        double mittelwertX  = 0;

        foreach(var coordinate in m_coordinates)
        {
          mittelwertY += coordinate.Y;
          mittelwertX += coordinate.X;
        }

        mittelwertY /= anzPoints;
        mittelwertX /= anzPoints;

        double sumXY = 0;
        double sumSqX = 0;
        double sumSqY = 0;

        foreach (var coordinate in m_coordinates)
        {
          // delta X und Y Koordinaten
          double entfernungY = coordinate.Y - mittelwertY;
          double entfernungX = coordinate.X - mittelwertX;

          // Summe der Entfernungen-Quadrate für Y und X:
          sumSqY += entfernungY * entfernungY;
          sumSqX += entfernungX * entfernungX;

          // Summe der Entfernungen X * Y
          sumXY += entfernungX * entfernungY;
        }
        
        // If every Y or every X is the same, this is 0/0 and gives NaN.
        m_korrelationskoeffizient = sumXY / Math.Sqrt(sumSqX * sumSqY);

        return true;
      }
      return false;
    }

    /// <summary>
    /// With seven points on X = Y, the fit should give a = 0, b = 1 and correlation 1. Only a
    /// non-null Results is checked.
    /// </summary>
    public bool Test()
    {
      List<Coordinates> coordinates = new List<Coordinates>{new Coordinates(1, 1),
                                                            new Coordinates(2, 2),
                                                            new Coordinates(3, 3),
                                                            new Coordinates(4, 4),
                                                            new Coordinates(5, 5),
                                                            new Coordinates(6, 6),
                                                            new Coordinates(7, 7) };

      LineareRegression linearRegression = new LineareRegression(coordinates.ToArray());

      linearRegression.Execute();

      double[] results = linearRegression.Results;

      if (results != null)
      {
        return true;
      }

      return false;
    }
  }
}
