/*
 * Tests for the projection, geometry and adjustment routines, grouped in three classes.
 * ProjectionTests gets projections by name from Projection.Create and runs forward and inverse
 * Transform, UTM zone choice and scale factors. Transform leaves its result in the instance's Y
 * and X, so each assertion reads the state left by the call before it. GeometryTests covers degree
 * text, distances and angles, foot points and line intersection. AdjustmentTests covers
 * regression, polynomial fitting, the Dean-Dixon outlier test and dense and banded matrix
 * inversion.
 */
using System;
using System.Drawing;
using SoldeVex.Mathematics;
using SoldeVex.Utilities;
using Xunit;

namespace SoldeVex.Tests
{
  public class ProjectionTests
  {
    // Reference values computed with PROJ (cs2cs) for the same points.
    [Theory]
    [InlineData("UTM", 9.5, 52.3, 32534095.2360, 5794523.6309)]
    [InlineData("UTM", 18.4, -33.9, 34259583.2217, -3754111.9546)]
    [InlineData("UTM32", 3.0, 52.3, 32091044.9485, 5811375.4648)]
    [InlineData("UTM x 32", 3.0, 52.3, 32091044.9485, 5811375.4648)]
    [InlineData("EPSG:3857", 11.6, 48.1, 1291306.0932, 6123507.4250)]
    [InlineData("LAEA-Europe", 5.0, 50.0, 3962799.4510, 2999718.8532)]
    public void KnownPointsAndRoundTrips(string crsName, double l, double b, double y, double x)
    {
      // Create returns null for a name it does not know (see CreateKnowsItsNames), so a bad name
      // in the data fails at the next line.
      Projection projection = Projection.Create(crsName);
      // The forward call takes longitude first, then latitude. A UTM Y carries the zone times
      // 1,000,000 in front of the easting: 32534095.236 is zone 32, easting 534095.236.
      projection.Transform(l, b);
      Assert.Equal(y, projection.Y, 3);
      Assert.Equal(x, projection.X, 3);
      double l2, b2;
      // The inverse call takes Y and X back and must return the input angles to nine decimals.
      projection.Transform(projection.Y, projection.X, out l2, out b2);
      Assert.Equal(l, l2, 9);
      Assert.Equal(b, b2, 9);
    }

    [Fact]
    public void UtmZoneBordersAndForcedZones()
    {
      Projection utm = Projection.Create("UTM");
      utm.Transform(5.999999, 50);
      // Integer division by 1,000,000 strips the easting and leaves the zone. 5.999999° gives 31
      // and 6.0° gives 32, so a longitude on the border goes to the eastern zone.
      Assert.Equal(31, (int)(utm.Y / 1000000));
      utm.Transform(6.0, 50);
      Assert.Equal(32, (int)(utm.Y / 1000000));
      utm.Transform(180.0, 0);
      // 180° wraps round to zone 1.
      Assert.Equal(1, (int)(utm.Y / 1000000));
      // The overload with a leading zone forces zone 31 for a point that lies in zone 32. The
      // inverse must be given the same zone to get 9.5° back.
      utm.Transform(31, 9.5, 52.3);
      double l, b;
      utm.Transform(31, utm.Y, utm.X, out l, out b);
      Assert.Equal(9.5, l, 9);
      // The text overload accepts degrees-minutes-seconds as well as decimal text. 9°30'00" is
      // 9.5°, so Y matches the first UTM case of KnownPointsAndRoundTrips.
      utm.Transform("9°30'00\"", "52.3");
      Assert.Equal(32534095.2360, utm.Y, 3);
    }

    [Fact]
    public void ScaleFactors()
    {
      // An easting of 500000 lies on the zone's central meridian, where the UTM scale is 0.9996.
      Assert.Equal(0.9996, Projection.Create("UTM").ScaleAt(32500000, 5500000), 9);
      // 60 / RHO turns 60 degrees into radians, so the expected scale is the secant of 60°, which
      // is 2.
      Assert.Equal(1.0 / Math.Cos(60 / Transformation.RHO), Projection.Create("EPSG:3857").ScaleAt(new Coordinates(0, 8399737.89)), 6);
      double scaleFactor;
      // A point already in zone 32 keeps its Y when taken to forced zone 32, and the scale factor
      // reported for the change is 1.
      Coordinates c = Transformation.Transform("UTM", new Coordinates(32500000, 5000000), "UTM32", out scaleFactor);
      Assert.Equal(32500000, c.Y, 3);
      Assert.Equal(1.0, scaleFactor, 9);
      Transformation.Transform("UTM", new Coordinates(32500000, 6000000), "EPSG:3857", out scaleFactor);
      Assert.True(scaleFactor < 0.6);
      // A source name that Create rejects makes Transform throw a plain Exception whose message
      // names it.
      Exception ex = Assert.Throws<Exception>(() => Transformation.Transform("GK3", c, "UTM", out scaleFactor));
      Assert.Contains("GK3", ex.Message);
    }

    [Fact]
    public void CreateKnowsItsNames()
    {
      Assert.Equal("UTM32", Projection.Create("UTM32").CrsName);
      Assert.Equal("LAEA-Europe", Projection.Create("LAEA-Europe").CrsName);
      // "UTM61" is rejected, and so is "UTM 32" with a single space, while "UTM x 32" in the
      // theory data is accepted.
      Assert.Null(Projection.Create("UTM61"));
      Assert.Null(Projection.Create("UTM 32"));
      Assert.Null(Projection.Create("GK3"));
    }
  }

  public class GeometryTests
  {
    [Fact]
    public void DmsTextBothWays()
    {
      // With the last argument true, a negative angle is wrapped into 0 to 360°, so -10° reads
      // 350°. The 2 is the number of decimals of the seconds.
      Assert.Equal("10°00'00.00\"", GeoCoordinates.GradToGMS(10.0, 2, true));
      Assert.Equal("350°00'00.00\"", GeoCoordinates.GradToGMS(-10.0, 2, true));
      Assert.Equal("10.00", GeoCoordinates.GradToDezimal(10.0, 2, true));
      Assert.Equal("8°30'36.00\"", GeoCoordinates.GradToGMS("8.51°"));
      // 8°30'36" = 8 + 30/60 + 36/3600 = 8.51. The result is text with eight decimals, and the
      // sign is kept.
      Assert.Equal("-8.51000000", GeoCoordinates.GMSToGrad("-8°30'36\""));
      // Between -1° and 0° the sign stays; a carry to the next degree goes away from zero.
      Assert.Equal("-0°30'00.00\"", GeoCoordinates.GradToGMS(-0.5));
      Assert.Equal("-2°00'00.00\"", GeoCoordinates.GradToGMS(-1.9999999));
    }

    [Fact]
    public void DistancesAndAzimuths()
    {
      // The third constructor value is a height. HorizontalDistance ignores it (3-4-5 triangle),
      // while Distance includes it: sqrt(25 + 144) = 13.
      Coordinates a = new Coordinates(0, 0), b = new Coordinates(3, 4, 12);
      Assert.Equal(5, a.HorizontalDistance(b));
      Assert.Equal(13, a.Distance(b));
      // Azimut returns radians. A point one unit along the first coordinate gives π/2.
      Assert.Equal(Math.PI / 2, a.Azimut(new Coordinates(1, 0)), 12);
      // The direction angle comes in gon, so the opposite direction of the first coordinate is
      // 300.
      Assert.Equal(300, a.RichtungswinkelUndEntfernung(new Coordinates(-1, 0)).Gon, 9);
    }

    [Fact]
    public void FootPointsAndSmallPointsInvertEachOther()
    {
      Point a = new Point(0, 0), b = new Point(10, 0);
      // For each point, First is its perpendicular offset from line a-b and Second its distance
      // along the line from a. (5,3) against the X axis gives 3 and 5.
      Pair<double, double>[] pairs = Berechnungen.HoeheHoehenfusspunkt(a, b, new[] { new Point(5, 3), new Point(-2, -7) });
      Assert.Equal(3, pairs[0].First, 9);
      Assert.Equal(5, pairs[0].Second, 9);
      // Kleinpunktberechnung turns the pairs back into the original points.
      Assert.Equal(new[] { new Point(5, 3), new Point(-2, -7) }, Berechnungen.Kleinpunktberechnung(a, b, pairs));
      Point c = new Point(3, 4);
      // On the slanted line to (3,4) the pairs for (7,-2) are not integers, and the round trip
      // must still give back the integer point.
      Assert.Equal(new[] { new Point(7, -2) }, Berechnungen.Kleinpunktberechnung(a, c, Berechnungen.HoeheHoehenfusspunkt(a, c, new[] { new Point(7, -2) })));
    }

    [Fact]
    public void LineIntersection()
    {
      // Each line is given by two Coordinates. Execute returns true and stores the crossing in
      // Results.
      var cut = new Geradenschnitt(new[] { new Coordinates(0, 0), new Coordinates(2, 2) }, new[] { new Coordinates(0, 4), new Coordinates(4, 0) });
      Assert.True(cut.Execute());
      Assert.Equal(2, cut.Results.Y, 9);
      Assert.Equal(2, cut.Results.X, 9);
      // Both lines here have slope 1, so they are parallel and Execute returns false.
      Assert.False(new Geradenschnitt(new[] { new Coordinates(0, 0), new Coordinates(1, 1) }, new[] { new Coordinates(0, 1), new Coordinates(1, 2) }).Execute());
      // A line of constant Y, first or second, meets the other where that one reaches its Y.
      Coordinates[] constantY = { new Coordinates(2, 0), new Coordinates(2, 4) }, slanted = { new Coordinates(0, 1), new Coordinates(4, 3) };
      foreach (var lines in new[] { new[] { constantY, slanted }, new[] { slanted, constantY } })
      {
        cut = new Geradenschnitt(lines[0], lines[1]);
        Assert.True(cut.Execute());
        Assert.Equal(2, cut.Results.Y, 9);
        Assert.Equal(2, cut.Results.X, 9);
      }
      // Two lines of constant Y, at 2 and 3, never meet.
      Assert.False(new Geradenschnitt(constantY, new[] { new Coordinates(3, 0), new Coordinates(3, 1) }).Execute());
    }
  }

  public class AdjustmentTests
  {
    [Fact]
    public void RegressionWithAndWithoutWeights()
    {
      Coordinates[] points = { new Coordinates(0, 1), new Coordinates(1, 3), new Coordinates(2, 5), new Coordinates(3, 20) };
      // With the first value as abscissa, the least-squares line through the four points has slope
      // Sxy/Sxx = 29.5/5 = 5.9 and intercept 7.25 - 5.9·1.5 = -1.6. Koeffizienten[0] is the
      // intercept and [1] the slope.
      var plain = new LineareRegression(points);
      Assert.True(plain.Execute());
      Assert.Equal(-1.6, plain.Koeffizienten[0], 9);
      Assert.Equal(5.9, plain.Koeffizienten[1], 9);
      // A weight of 1e-9 all but drops the point (3,20), so the fit passes through the other three
      // points: 1 + 2x.
      var weighted = new LineareRegression(points, new double[] { 1, 1, 1, 1e-9 });
      weighted.Execute();
      Assert.Equal(1, weighted.Koeffizienten[0], 6);
      Assert.Equal(2, weighted.Koeffizienten[1], 6);
      // A single point cannot fix a line, so Execute returns false.
      Assert.False(new LineareRegression(new[] { new Coordinates(1, 1) }).Execute());
    }

    [Fact]
    public void PolynomialFitNeedsFivePairs()
    {
      // Four pairs are too few, so null is returned before the entries, all null here, are read.
      Assert.Null(Berechnungen.Polynominterpolation(new Pair<double, double>[4]));
      var pairs = new Pair<double, double>[6];
      for (int i = 0; i < 6; i++)
        pairs[i] = new Pair<double, double>(i * i - 2 * i + 1, i);
      foreach (var fitted in Berechnungen.Polynominterpolation(pairs))
        Assert.Equal(fitted.Second * fitted.Second - 2 * fitted.Second + 1, fitted.First, 6);
    }

    [Fact]
    public void DeanDixonOutliersAndErrors()
    {
      // TestMax and TestMin return the tested extreme value when it is an outlier, and null when
      // it is not. 10.0 is close to the rest and is kept.
      var test = new DeanDixon(10.1, 10.2, 10.0, 10.1, 14.0);
      Assert.Equal(14.0, test.TestMax("5%"));
      Assert.Null(test.TestMin("5%"));
      // 5 values, 1%: table value 0.782; (14 - 10.2) / (14 - 10) = 0.95.
      Assert.Equal(14.0, test.TestMax("1%"));
      // A level with no table entry throws, and so does a sample of two values.
      Assert.Throws<Exception>(() => test.TestMax("3%"));
      Assert.Throws<Exception>(() => new DeanDixon(1, 2).TestMax("5%"));
    }

    [Fact]
    public void MatrixProductsAndInverses()
    {
      double[,] a = { { 1, 2, 3 }, { 4, 5, 6 } }, b = { { 7, 8 }, { 9, 10 }, { 11, 12 } };
      // The trailing arguments are the rows of a, the shared dimension and the columns of b.
      Assert.Equal(new double[,] { { 58, 64 }, { 139, 154 } }, Matrizen.Multiply(a, b, 2, 3, 2));
      double[,] s = { { 9, 3, -6, 12 }, { 3, 26, -7, -11 }, { -6, -7, 9, 7 }, { 12, -11, 7, 65 } };
      double[,] inverse = (double[,])s.Clone();
      // CholeskyInverse works in place, which is why the matrix is cloned first. It returns true
      // only when the matrix could be factored.
      Assert.True(Matrizen.CholeskyInverse(inverse, 4));
      Assert.True(Matrizen.IsEinheitsmatrix(Matrizen.Multiply(s, inverse, 4), 4));
      // {{1,2},{2,1}} has eigenvalue -1, so it is not positive definite and the factorisation
      // fails.
      Assert.False(Matrizen.CholeskyInverse(new double[,] { { 1, 2 }, { 2, 1 } }, 2));
      // The test routine inverts its packed 4 by 4 example.
      Matrizen.Test("UdmInverse");
    }

    [Theory]
    [InlineData(7, 3)]
    [InlineData(12, 4)]
    public void BandedInverseAgreesWithDenseInverse(int iu, int ib)
    {
      // A symmetric band matrix, packed 1-based row by row from the diagonal to the band's edge.
      double[,] dense = new double[iu, iu];
      // The leading 0 fills index 0, so the packed data starts at index 1.
      var packed = new System.Collections.Generic.List<double> { 0 };
      for (int i = 0; i < iu; i++)
        for (int j = i; j < Math.Min(i + ib, iu); j++)
          packed.Add(dense[i, j] = dense[j, i] = (i == j) ? 10 + i : Math.Sin(i * 7 + j));
      double[] mat = packed.ToArray();
      // The work arrays are sized iu+1 and ib+1 to match the 1-based indexing. The result
      // overwrites mat in the same packed layout.
      Assert.True(Matrizen.CholeskyInverse(mat, new double[iu + 1], new double[ib + 1], ib, iu, 4));
      Assert.True(Matrizen.CholeskyInverse(dense, iu));
      // Only entries inside the band are compared, because the packed array holds nothing else.
      for (int i = 0, p = 1; i < iu; i++)
        for (int j = i; j < Math.Min(i + ib, iu); j++)
          Assert.Equal(dense[i, j], mat[p++], 12);
    }
  }
}
