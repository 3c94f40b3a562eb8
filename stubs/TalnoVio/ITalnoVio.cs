// Stand-in for the TalnoVio elevation program (not part of this project): its interface.
using System.Drawing;

namespace TalnoVio
{
  public interface ITalnoVio
  {
    bool Connect(int mode, object parameters);
    void ResetCache();
    Bitmap RetrieveHillshadedBitmap(int zoom, int tileX, int tileY);
  }
}
