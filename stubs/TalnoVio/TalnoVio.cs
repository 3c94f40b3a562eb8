// Stand-in for the TalnoVio elevation program (not part of this project): hillshading and contour
// lines of a map tile, drawn from the tile numbers.
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using SoldeVex.CaltaZo.DigitalElevation;

namespace TalnoVio
{
  [ProgId("TalnoVio")]
  public class TalnoVio : ITalnoVio, ITalnoVio2
  {
    public Hashtable DevelopersAid = new Hashtable();
    private string m_cacheDirectory;

    /// <summary>
    /// parameters: "V3;folder[;precise]"; true where the folder exists.
    /// </summary>
    public bool Connect(int mode, object parameters)
    {
      string[] parts = (parameters as string ?? "").Split(';');
      m_cacheDirectory = parts.Length > 1 && parts[0] == "V3" && Directory.Exists(parts[1]) ? parts[1] : null;
      return m_cacheDirectory != null;
    }

    public void ResetCache()
    {
      DevelopersAid.Clear();
    }

    /// <summary>
    /// Half-transparent shading that darkens towards the tile's lower right, stronger at higher
    /// tile numbers.
    /// </summary>
    public Bitmap RetrieveHillshadedBitmap(int zoom, int tileX, int tileY)
    {
      if (m_cacheDirectory == null)
        return null;
      Bitmap bitmap = new Bitmap(256, 256);
      using (Graphics g = Graphics.FromImage(bitmap))
        for (int y = 0; y < 256; y += 4)
          for (int x = 0; x < 256; x += 4)
            g.FillRectangle(new SolidBrush(Color.FromArgb(40 + (x + y + tileX + tileY) % 80, 40, 40, 40)), x, y, 4, 4);
      return bitmap;
    }

    /// <summary>
    /// Contour lines every 32 pixels, shifted by the tile numbers; iSmooth widens them.
    /// </summary>
    public Bitmap RetrieveContourLinesBitmap(int zoom, int tileX, int tileY, int iSmooth)
    {
      if (m_cacheDirectory == null)
        return null;
      Bitmap bitmap = new Bitmap(256, 256);
      using (Graphics g = Graphics.FromImage(bitmap))
        for (int y = (tileX + tileY) % 32; y < 256; y += 32)
          g.DrawLine(new Pen(Color.SaddleBrown, Math.Max(1, iSmooth)), 0, y, 255, y + 8);
      Hashtable tiles = DevelopersAid["Kacheln"] as Hashtable ?? (Hashtable)(DevelopersAid["Kacheln"] = new Hashtable());
      tiles[String.Format("{0}-{1}-{2}", zoom, tileX, tileY)] = "Höhenlinien " + DateTime.Now.ToString("o");
      return bitmap;
    }
  }
}
