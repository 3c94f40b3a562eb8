using System.Collections.Generic;
using System.Drawing;
using SoldeVex.Utilities;

namespace SoldeVex.Mathematics
{
  public class Berechnungen
  {
    /// <summary>
    /// Splits the offset of P from baseline A-B into a perpendicular part (First) and a part along
    /// the baseline (Second). A coincident A and P gives a zero distance, so both parts are zero.
    /// </summary>
    public static Pair<double, double> HoeheHoehenfusspunkt(Coordinates coordA, Coordinates coordB, Coordinates coordP)
    {
      double dbStrecke = coordA.HorizontalDistance(coordP);
      double dbAzimutAB = coordA.Azimut(coordB);
      double dbAzimutAP = coordA.Azimut(coordP);

      // The difference of two azimuths in 0..2π can be negative; Sin and Cos are periodic, so no
      // normalisation is needed.
      double dbDelta = dbAzimutAP - dbAzimutAB;

      //        
      // A         B       Die Hypothenuse ist die Horiz.entfernung von Standpunkt A zum neuen Punkt P.
      //  \        |       Die untere Kathete ist die Differenz aus den beiden Richtungswinkeln P-A minus A-B
      //   \       |       Linker Winkel im rechtwinkligen Dreieck.
      //   /\     |       dann wird die Kathete links daraus gebildet:
      //  /  \    |       dbStrecke * Sin(dbDelta) = dbKatheteLinks
      // /____\___|
      //      H   P
      // Ergebnis:            
      // H = Höhenfusspunkt
      // .. = H*P .. senkrechte Strecke.
      double dbKatheteLinks = dbStrecke * System.Math.Sin(dbDelta);

      // Station along A-B measured from A; negative when the foot point lies behind A.
      double dbKatheteUnten = dbStrecke * System.Math.Cos(dbDelta);

      return new Pair<double, double>(dbKatheteLinks, dbKatheteUnten);
    }

    /// <summary>
    /// Same split as the Coordinates overload, once per point, and the result array keeps the order
    /// of the input points.
    /// </summary>
    public static Pair<double, double>[] HoeheHoehenfusspunkt(Point pointA, Point pointB, Point[] points)
    {
      List<Pair<double, double>> results = new List<Pair<double, double>>();

      foreach (Point point in points)
      {
        double dbStrecke    = HorizontalDistance(pointA, point);
        // Does not depend on the loop point, so it gives the same value on every pass.
        double dbAzimutAB   = Azimut(pointA, pointB);
        double dbAzimutAP   = Azimut(pointA, point);

        double dbDelta = dbAzimutAP - dbAzimutAB;

        //        
        // A         B       Die Hypothenuse ist die Horiz.entfernung von Standpunkt A zum neuen Punkt P.
        //  \        |       Die untere Kathete ist die Differenz aus den beiden Richtungswinkeln P-A minus A-B
        //   \       |       Linker Winkel im rechtwinkligen Dreieck.
        //   /\     |       dann wird die Kathete links daraus gebildet:
        //  /  \    |       dbStrecke * Sin(dbDelta) = dbKatheteLinks
        // /____\___|
        //      H   P
        // Ergebnis:            
        // H = Höhenfusspunkt
        // .. = H*P .. senkrechte Strecke.
        double dbKatheteLinks = dbStrecke * System.Math.Sin(dbDelta);

        double dbKatheteUnten = dbStrecke * System.Math.Cos(dbDelta);

        results.Add(new  Pair<double, double>(dbKatheteLinks, dbKatheteUnten));
      }

      return results.ToArray();
    }

    public static double HorizontalDistance(Point p1, Point p2)
    {
      double dbLaenge = p2.Y - p1.Y;
      double dbBreite = p2.X - p1.X;

      double dbSumme = dbBreite * dbBreite + dbLaenge * dbLaenge;
      // An exact zero returns early and never calls Sqrt.
      if (dbSumme == 0)
        return 0;

      return System.Math.Sqrt(dbSumme);
    }

    /// <summary>
    /// Angle of the vector p1 to p2 in radians, always in 0..2π. Atan2 takes Y first, so 0 points
    /// along +X and angles grow toward +Y; equal points give 0.
    /// </summary>
    public static double Azimut(Point p1, Point p2)
    {
      // Für den Azimut benötigt man lediglich die zwei Koordinatenpaare des Standpunktes
      // und des Zielpunktes.
      double dbLaenge     = p2.Y - p1.Y;
      double dbBreite     = p2.X - p1.X;

      // Die Funktion π=ATan2(y,x) gibt den Winkel anhand der X- und Y-Werte zurück.
      double dbRichtungswinkel = System.Math.Atan2(dbLaenge, dbBreite);

      // Negative Winkel in den Bereich 0 bis 2π bringen.
      if (dbRichtungswinkel < 0)
        dbRichtungswinkel += 2 * System.Math.PI;

      return dbRichtungswinkel;
    }

    /// <summary>
    /// Least-squares polynomial fit of First over Second, returning the fitted First at each
    /// original Second. Fewer than five pairs returns null.
    /// </summary>
    public static Pair<double, double>[] Polynominterpolation(Pair<double, double>[] pairs, bool fAnfEndFix = false)
    {
      if (pairs.Length < 5)
        return null;

      // The degree is capped at 11 and kept two below the point count, so 5 points give degree 3
      // and 20 points give degree 11.
      int dbPolynomialGrad = System.Math.Min(11, pairs.Length - 2);


      List<Pair<double, double>> results = new List<Pair<double, double>>();

      int gradCount = dbPolynomialGrad + 1;

      int anzPoints = pairs.Length;
      double[,] A = new double[anzPoints, gradCount];
      double[] Y = new double[anzPoints];
      
      for (int i = 0; i < anzPoints; i++)
      {
        A[i, 0] = 1;
        double x = pairs[i].Second;
        for (int j = 1; j < gradCount; j++)
          A[i, j] = System.Math.Pow(x, j);

        Y[i] = pairs[i].First;
      }

      double[,] ATA;
      double[] ATy;
      if (fAnfEndFix)
      {
        double[] P = new double[anzPoints];
        for (int i = 0; i < anzPoints; i++)
          P[i] = 1;

        // Giving the end points a weight equal to the point count pulls the curve toward them;
        // with 10 points each end weighs 10.
        P[0] = P[anzPoints - 1] = anzPoints;
        ATA = Matrizen.BildeATA(A, P, anzPoints, gradCount);
        ATy = Matrizen.BildeATY(A, P, Y, gradCount, anzPoints);
      }
      else
      {
        ATA = Matrizen.BildeATA(A, anzPoints, gradCount);
        ATy = Matrizen.BildeATY(A, Y, gradCount, anzPoints);
      }

      // Inverts ATA in place; its return value is not checked here.
      Matrizen.CholeskyInverse(ATA, gradCount);
      double[] resultX = Matrizen.Multiply(ATA, ATy, gradCount, gradCount);

      for (int i = 0; i < anzPoints; i++)
      {
        double x = pairs[i].Second;

        double muliply = 1;
        double res = 0;
        for (int j = 0; j < gradCount; j++)
        {
          res += resultX[j] * muliply;
          // Evaluates the polynomial term by term with a running power of x instead of calling Pow
          // again.
          muliply = muliply * x;
        }

        results.Add(new Pair<double, double>(res, x));
      }

      return results.ToArray();
    }

    /// <summary>
    /// Places points from station (Second) and perpendicular offset (First) relative to baseline
    /// A-B, then rounds them to whole pixels. A equal to B makes sl zero.
    /// </summary>
    public static Point[] Kleinpunktberechnung(Point pointA, Point pointB, Pair<double, double>[] pairs)
    {
      // Kleinpunktberechnung.

      // Berechnung
      // Richtungswinkels AB
      // Second = Stationierung entlang A-B
      // First  = senkrechter Abstand (Höhenfusspunkt)

      double ay = pointA.Y;
      double ax = pointA.X;
      double dx = pointB.X - pointA.X;
      double dy = pointB.Y - pointA.Y;

      double sl  = System.Math.Sqrt(dx * dx + dy * dy);
      // Unit vector components of A-B; with A-B = (3,4), sl = 5, fxa = 0.6 and fya = 0.8.
      double fya = dy / sl;
      double fxa = dx / sl;

      List<Point> points = new List<Point>();

      foreach(Pair<double, double> pair in pairs)
      {
        double hMeterNord = pair.Second;
        double hDelta = pair.First;
        double dbx = ay + fya * hMeterNord + fxa * hDelta;
        double dby = ax + fxa * hMeterNord - fya * hDelta;
        // The sums are built with swapped names, so dby becomes the X and dbx the Y of the new
        // Point.
        points.Add(new Point((int)System.Math.Round(dby, 0), (int)System.Math.Round(dbx, 0)));
      
      } // foreach Höhenfusspunkt
      return points.ToArray();
    }

  }
}
