using System;
using SoldeVex.Mathematics;

namespace SoldeVex.Mathematics
{
  public class Coordinates
  {
    //
    // Ost, rechts, hoch (Projektionsoordinaten)
    //
    public double Y;  // Rechts = Ost
    public double X;  // hoch = Nord

    //
    // Höhe, sonstige Werte
    //
    public double H = 0;

    public Coordinates(double y, double x)
    {
      Y = y;
      X = x;
    }

    public Coordinates(double y, double x, double h)
    {
      Y = y;
      X = x;
      H = h;
    }
    public Coordinates(Coordinates coordinates)
    {
      Y = coordinates.Y;
      X = coordinates.X;
      H = coordinates.H;
    }

    /// <summary>
    /// Calls projection.Transform for the geographic position, then reads the projected Y and X
    /// back from the projection object.
    /// </summary>
    public Coordinates(Projection projection, double l, double b, double h = 0)
    {
      projection.Transform(l, b);
      Y = projection.Y;
      X = projection.X;
      H = h;
    }

    public double HorizontalDistance(Coordinates coordinates)
    {
      double dbLaenge = coordinates.Y - Y;
      double dbBreite = coordinates.X - X;

      double dbSumme = (dbBreite * dbBreite) + (dbLaenge * dbLaenge);
      if (dbSumme == 0)
        return 0;

      return Math.Sqrt(dbSumme);
    }

    public double Distance(Coordinates coordinates)
    {
        double dbLaenge = coordinates.Y - Y;
        double dbBreite = coordinates.X - X;
        double dbHoehe = coordinates.H - H;

        // Distance in three dimensions including the height difference; HorizontalDistance ignores
        // H.
        double dbSumme = (dbBreite * dbBreite) + (dbLaenge * dbLaenge) + (dbHoehe * dbHoehe);
        if (dbSumme == 0)
            return 0;

        return Math.Sqrt(dbSumme);
    }

    /// <summary>
    /// Berechnet den Azimut in Radiant.
    /// </summary>
    /// <param name="coordinates"></param>
    /// <returns></returns>
    public double Azimut(Coordinates coordinates)
    {
      // Für den Azimut benötigt man lediglich die zwei Koordinatenpaare des Standpunktes
      // und des Zielpunktes.
      double dbLaenge     = coordinates.Y - Y;
      double dbBreite     = coordinates.X - X;

      // Die Funktion π=ATan2(y,x) gibt den Winkel anhand der X- und Y-Werte zurück.
      double dbRichtungswinkel = Math.Atan2(dbLaenge, dbBreite);

      // Negative Winkel in den Bereich 0 bis 2π bringen.
      if (dbRichtungswinkel < 0)
        dbRichtungswinkel += 2 * Math.PI;

      return dbRichtungswinkel;
    }

    /// <summary>
    /// Richtungswinkel (horizontal) und Schrägstrecke (inkl. Höhenunterschied)
    /// </summary>
    /// <param name="coordinates"></param>
    /// <param name="dbAzimut"></param>
    /// <param name="dbStrecke"></param>
    public void RichtungswinkelUndEntfernung(Coordinates coordinates, out double dbAzimut, out double dbStrecke)
    {
      double dbLaenge = coordinates.Y - Y;
      double dbBreite = coordinates.X - X;
      double dbHoehe  = coordinates.H - H;
      if (dbLaenge != 0 || dbBreite != 0)
      {
        dbAzimut = Math.Atan2(dbLaenge, dbBreite);
        if (dbAzimut < 0)
          dbAzimut = dbAzimut + 2 * Math.PI;
        dbStrecke = Math.Sqrt(dbBreite * dbBreite + dbLaenge * dbLaenge + dbHoehe * dbHoehe);
      }
      else
      {
        dbAzimut = 0;
        dbStrecke   = Math.Abs(dbHoehe);
      }
    }

    public RUEResult RichtungswinkelUndEntfernung(Coordinates coordinates)
    {
      RUEResult result = new RUEResult();
      
      double dbRW;
      double dbSE;
      
      RichtungswinkelUndEntfernung(coordinates, out dbRW, out dbSE);

      result.Radiant  = dbRW;
      result.Grad     = dbRW * 180 / Math.PI;
      // 400 gon make a full circle, so π radians equal 200 gon.
      result.Gon      = dbRW * 200 / Math.PI;
      result.Strecke  = dbSE;
      
      return result;
    }

    public class RUEResult
    {
      public double Radiant;
      public double Grad;
      public double Gon;
      public double Strecke;
    }

  }
}
