/*
 * Projection keeps its last result in Y and X, so each Transform is read out before the next call.
 * The UTM point from the first call feeds both the conversions to other systems and the inverse
 * transform back to degrees. The regression fits four points, and the Dean-Dixon test checks the
 * largest of five values at the 5% level.
 */
using System;
using SoldeVex.Mathematics;

namespace MathematicsExample
{
  /// <summary>
  /// Transforms a point between coordinate systems, prints it as D°M'S" text, and runs a
  /// regression and an outlier test.
  /// </summary>
  public static class Program
  {
    public static void Main()
    {
      Projection utm = Projection.Create("UTM");
      utm.Transform(9.5, 52.3);
      Console.WriteLine("UTM:         {0:F3} {1:F3}", utm.Y, utm.X);

      double scaleFactor, l, b;
      foreach (string crsName in new[] { "EPSG:3857", "LAEA-Europe", "UTM31" })
      {
        Coordinates c = Transformation.Transform("UTM", new Coordinates(utm.Y, utm.X), crsName, out scaleFactor);
        Console.WriteLine("{0,-12} {1:F3} {2:F3} (scale factor {3:F6})", crsName + ":", c.Y, c.X, scaleFactor);
      }

      utm.Transform(utm.Y, utm.X, out l, out b);
      Console.WriteLine("Geographic:  {0} {1}", GeoCoordinates.GradToGMS(l), GeoCoordinates.GradToGMS(b));

      var regression = new LineareRegression(new[] { new Coordinates(0, 1.1), new Coordinates(1, 2.9), new Coordinates(2, 5.2), new Coordinates(3, 6.8) });
      regression.Execute();
      Console.WriteLine("Regression:  X = {0:F3} + {1:F3} * Y, r = {2:F4}", regression.Koeffizienten[0], regression.Koeffizienten[1], regression.Korrelationskoeffizient);

      double? outlier = new DeanDixon(10.1, 10.2, 10.0, 10.1, 14.0).TestMax("5%");
      // A null result means no value was flagged.
      Console.WriteLine("Dean-Dixon:  outlier at 5%: {0}", outlier.HasValue ? outlier.Value.ToString() : "none");
    }
  }
}
