/*
 * Null-tolerant string checks and conversions. Many helpers first pass their input through
 * IsValid, which rejects null and empty text. Numbers are parsed after trimming, with the
 * invariant culture, so the user's culture never changes the result. Failed parses give a default
 * instead of throwing; only ToInt32 without a default can throw.
 */
using System;
using System.Globalization;

namespace SoldeVex.Utilities
{
  /// <summary>
  /// String helpers shared by all parts; numbers are read culture-independently.
  /// </summary>
  public static class Str
  {
    public static bool IsValid(object obj)
    {
      // DBNull counts as invalid, so database nulls act like null. Any other object is valid when
      // its text is non-empty.
      return obj != null && !(obj is DBNull) && obj.ToString().Length > 0;
    }

    public static bool IsValid(this string s)
    {
      return !String.IsNullOrEmpty(s);
    }

    public static bool IsValidEqual(string s1, string s2)
    {
      return IsValid(s1) && s1 == s2;
    }

    public static bool IsInt(string s)
    {
      int i;
      return IsValid(s) && Int32.TryParse(s.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out i);
    }

    /// <summary>
    /// Reads "0.999" the same in every culture; text that is no number gives 0.
    /// </summary>
    public static double ToDouble(string s)
    {
      double d;
      return IsValid(s) && Double.TryParse(s.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? d : 0;
    }

    public static int ToInt32(string s)
    {
      // Throws on text that is no whole number; null gives 0.
      return Convert.ToInt32(s, CultureInfo.InvariantCulture);
    }

    public static int ToInt32(string s, int defaultValue)
    {
      int i;
      return IsValid(s) && Int32.TryParse(s.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out i) ? i : defaultValue;
    }

    public static string ToNull(string s)
    {
      return IsValid(s) ? s : null;
    }

    public static int Length(string s)
    {
      return s == null ? 0 : s.Length;
    }

    public static int CountOf(string text, string part)
    {
      int count = 0;
      if (IsValid(text) && IsValid(part))
        for (int i = text.IndexOf(part); i >= 0; i = text.IndexOf(part, i + part.Length))
          count++;
      return count;
    }

    public static string FromArrayList(string[] strings, string separator)
    {
      return strings == null ? null : String.Join(separator, strings);
    }

    /// <summary>
    /// Name of a tile as zoom-x-y, e.g. "11-1541-1022"; a part index of 0 or more is appended.
    /// </summary>
    public static string Tilename(int zoom, int x, int y, int part)
    {
      string name = String.Format("{0}-{1}-{2}", zoom, x, y);
      return part < 0 ? name : name + "-" + part.ToString();
    }

    public static bool IsOneOf(this string s, params string[] values)
    {
      return s != null && Array.IndexOf(values, s) >= 0;
    }
  }
}
