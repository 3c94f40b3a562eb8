using System;
using System.Globalization;
using SoldeVex.Mathematics;
using SoldeVex.Utilities;

namespace SoldeVex.Mathematics
{
  public class GeoCoordinates
  {
    // Anzeigegenauigkeit: Dezimalgrad mit 8 Nachkommastellen, Sexagesimalsekunden mit 2 Nachkommastellen.
    public const int DisplayPrecisionDeg = 8;
    public const int DisplayPrecisionGms = 2;

    // Länge
    public double L;

    // Breite
    public double B;

    // Höhe (orthometrische oder ellipsoidische)
    public double H = 0;

    // Constructor
    public GeoCoordinates(double l, double b)
    {
      L = l;
      B = b;
    }

    public GeoCoordinates(double l, double b, double h)
    {
      L = l;
      B = b;
      H = h;
    }

    public GeoCoordinates(GeoCoordinates geoCoordinates)
    {
      this.L = geoCoordinates.L;
      this.B = geoCoordinates.B;
      this.H = geoCoordinates.H;
    }

    /// <summary>
    /// Formatiert einen double Wert als Dezimalzahl.
    /// </summary>
    /// <returns></returns>
    public static string GradToDezimal(double value, int precision)
    {
      return GradToDezimal(value, precision, false);
    }

    /// <summary>
    /// Formatiert einen double Wert als Dezimalzahl.
    /// </summary>
    /// <returns></returns>
    public static string GradToDezimal(double value, int precision, bool fAlwaysPositiv)
    {
      // Adding 360 moves negative angles into the positive range.
      if (fAlwaysPositiv && value < 0)
        value += 360;

      return String.Format("{0:F" + precision.ToString() + "}", value);
    }

    public static string GradToGMS(string value, int precision = 2, bool fAlwaysPositiv = false, bool fLeadingZeros = true)
    {
      double dbValue = Str.ToDouble(value.TrimEnd('°'));
      return GradToGMS(dbValue, precision, fAlwaysPositiv, fLeadingZeros);
    }

    /// <summary>
    /// Turns decimal degrees into text of the form D°MM'SS.ss". The minutes and seconds are taken
    /// from the absolute fraction, so the sign stays only on the degrees.
    /// </summary>
    public static string GradToGMS(double value, int precision = 2, bool fAlwaysPositiv = false, bool fLeadingZeros = true)
    {
      // fAlwaysPositiv: negative Längen-/Breitenangaben durch +360 Grad in den positiven Bereich verschieben.
      if (fAlwaysPositiv && value < 0)
        value += 360;
      // Ganzzahlige Dezimalgradanteil.
      int intValue = (int)value;

      double nD = Math.Abs(value - intValue);
      // Rounding the seconds first can push the minutes to 60, for example 0.9999999° at precision
      // 2 gives 3600.00 seconds.
      double nS = Math.Round(nD * 3600, precision);
      int nM = (int)(nS / 60);

      // Carries a minute overflow into the degrees, away from zero, and wraps 360 back to 0.
      if (nM == 60)
      {
        nM = 0;
        intValue += (value < 0) ? -1 : 1;
        if (intValue > 359)
          intValue -= 360;
      }

      // Between -1 and 0 the whole degrees are 0, so the sign is written on its own.
      string pszRvalue = ((value < 0 && intValue == 0) ? "-" : "") + intValue.ToString() + "°";

      string pszValue = nM.ToString() + "'";
      if (fLeadingZeros && nM < 10)
        pszValue = "0" + pszValue;

      pszRvalue += pszValue;

      // Leaves only the seconds part; 3599.5 seconds become 59.5.
      nS %= 60;

      pszValue = String.Format(CultureInfo.InvariantCulture, "{0:F" + precision.ToString() + "}", nS);

      if (fLeadingZeros && nS < 10)
        pszValue = "0" + pszValue;

      pszRvalue = pszRvalue + pszValue + "\"";

      return pszRvalue;
    }

    public static string GMSToGrad(string value, int precision = 8)
    {
      double dbValue;
      if (GMSToGrad(value, out dbValue))
        return String.Format(CultureInfo.InvariantCulture, "{0:F" + precision.ToString() + "}", dbValue);
      return null;
    }

    /// <summary>
    /// Parses D°M'S" into decimal degrees, and a leading minus applies to the minutes and seconds
    /// too. Degrees and minutes must be integers, or it returns false.
    /// </summary>
    public static bool GMSToGrad(string value, out double result)
    {
      result = 0;
      if (value == null)
        return false;

      try
      {
        string sValue = value.Replace(',', '.');
        string[] vtZahl = sValue.Split(new char[] { '°', '\'', '"' }, StringSplitOptions.RemoveEmptyEntries);
        if (vtZahl.Length > 0)
        {
          result = Convert.ToInt32(vtZahl[0]);
          int sign = vtZahl[0].Trim().StartsWith("-") ? -1 : 1;

          if (vtZahl.Length > 1)
          {
            result = result + sign * Convert.ToInt32(vtZahl[1]) / 60.0;
            if (vtZahl.Length > 2)
              result = result + sign * Converts.ToDouble(vtZahl[2]) / 3600.0;
          }
        }
      }
      catch
      {
        return false;
      }

      return true;
    }
  }
}
