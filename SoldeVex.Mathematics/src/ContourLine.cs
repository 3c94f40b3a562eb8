/*
 * Plain data holders: ContourLine groups the settings for one set of contour lines (interval,
 * colour, labelling value, optional start height, zoom level and a free tag), and Contour holds
 * two integer parameters that both default to 11.
 */
using System.Drawing;

namespace SoldeVex.Mathematics
{
  public class ContourLine
  {
    public object Tag;
    public double DeltaH = 0;
    public double Numbered = 0;
    /// <summary>
    /// The field starts at 0, but both value constructors default it to null when no start height
    /// is given.
    /// </summary>
    public double? FromHeight = 0;
    public Color Color = Color.Transparent;
    /// <summary>
    /// Stays -1 unless the constructor that takes a zoom value is used.
    /// </summary>
    public int Zoomstufe = -1;


    public ContourLine() 
    {
    }
    public ContourLine(double deltaH, Color color, double numbered, double? fromHeight = null, object data = null)
    {
      DeltaH = deltaH;
      Color = color;
      Numbered = numbered;
      FromHeight = fromHeight;
      Tag = data;
    }

    public ContourLine(int zoom, double deltaH, Color color, double numbered, double? fromHeight = null, object data = null)
      :this(deltaH, color, numbered, fromHeight, data)
    {
      Zoomstufe = zoom;
    }
  }

  public class Contour
  {
    public int Artefact = 11;
    public int Smoothing = 11;
    public Contour()
    {
    }

    public Contour(int artefact, int smoothing)
    {
      Artefact = artefact;
      Smoothing = smoothing;
    }

  }
}
