using System;
using System.Globalization;
using SoldeVex.Utilities;

namespace SoldeVex.Mathematics
{
  public class Converts
  {
    /// <summary>
    /// A null or invalid string or "NaN" gives 0, and so does any parse failure. A dot is swapped
    /// for the current culture's decimal separator, so "1.5" parses in either culture.
    /// </summary>
    public static double ToDouble(string s)
    {
      try
      {
        return !Str.IsValid(s) || s == "NaN" ? 0 : Convert.ToDouble(s.Replace(".", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator));
      }
      catch
      {
        return 0;
      }
    }

    public static double ToDouble(object obj)
    {
      return !Str.IsValid(obj) ? 0 : ToDouble(obj.ToString());
    }

    /// <summary>
    /// Converts an object to double, ignores exceptions and returns the default value instead.
    /// </summary>
    /// <param name="obj"></param>
    /// <param name="defaultValue"></param>
    /// <returns></returns>
    public static double ToDouble(object obj, double defaultValue)
    {
      try
      {
        return !Str.IsValid(obj) ? defaultValue : ToDouble(obj.ToString());
      }
      catch
      {
        return defaultValue;
      }
    }

    public static double ToRadiant(string s)
    {
      return ToRadiant(ToDouble(s));
    }

    /// <summary>
    /// Converts an floting value into an radiant double value.
    /// </summary>
    /// <param name="db"></param>
    /// <returns></returns>
    public static double ToRadiant(double db)
    {
      // Degrees to radians, given that RHO is degrees per radian; ToGrad reverses it.
      return db / Transformation.RHO;
    }

    /// <summary>
    /// Converts an floting value into an Grad double value.
    /// </summary>
    /// <param name="db"></param>
    /// <returns></returns>
    public static double ToGrad(double db)
    {
      return db * Transformation.RHO;
    }

  }
}
