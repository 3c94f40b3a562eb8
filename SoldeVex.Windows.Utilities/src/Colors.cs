/*
 * Converts colors to and from text, either as eight lowercase hex digits holding alpha, green,
 * blue and red in that order, or as a color name between square brackets; ToColor reads back what
 * ToString writes.
 */
using System;
using System.Drawing;

using SoldeVex.Utilities;

namespace SoldeVex.Windows.Utilities
{
  public static class Colors
  {
    public static string ToString(Color color)
    {
      // Example: alpha 255, red 16, green 32, blue 48 gives "ff203010".
      return string.Format("{0:x2}{1:x2}{2:x2}{3:x2}", color.A, color.G, color.B, color.R);
    }

    public static string ToString(byte colorA, byte colorG, byte colorB, byte colorR)
    {
      return string.Format("{0:x2}{1:x2}{2:x2}{3:x2}", colorA, colorG, colorB, colorR);
    }

    public static Color ToColor(string s)
    {
      return ToColor(s, Color.White);
    }

    public static Color ToColor(string s, Color defaultColor)
    {
      if (s != null) 
      { 
        // Text such as "Color [Red]" splits into three parts, and the middle one is taken as the
        // color name.
        string[] c = s.Split("[]".ToCharArray());
        if (c.Length == 3)
          return Color.FromName(c[1]);
        if (s.Length == 8) { 
				  c = new string[] {"", "", "", ""};
          for (int i=0; i<c.Length; i++)
            c[i] = s.Substring(i*2, 2);
          int iA = Convert.ToInt32(c[0], 16);
				  int iG = Convert.ToInt32(c[1], 16);
				  int iB = Convert.ToInt32(c[2], 16);
				  int iR = Convert.ToInt32(c[3], 16);
          // The pairs are read in the A,G,B,R order of ToString. Non-hex text throws
          // FormatException.
          return Color.FromArgb(iA, iR, iG, iB);
        }
      }
      return defaultColor;
    }
  }
}
