// Stand-in for the plug-in API that the CaltaZo host ships (CaltaZo is not part of this project).
using System.Drawing;

namespace SoldeVex.CaltaZo
{
  /// <summary>
  /// What the host hands to OnPaint: the canvas's graphics.
  /// </summary>
  public class GpsPaintManager
  {
    public GpsPaintManager(Graphics graphics)
    {
      Graphics = graphics;
    }

    public Graphics Graphics { get; private set; }
  }
}
