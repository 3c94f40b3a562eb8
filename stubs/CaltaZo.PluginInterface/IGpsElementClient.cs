// Stand-in for the plug-in API that the CaltaZo host ships (CaltaZo is not part of this project).
using System.Windows.Forms;

namespace SoldeVex.CaltaZo
{
  /// <summary>
  /// An element client: the host creates it, initializes it with itself, shows its menu and hands it
  /// its data.
  /// </summary>
  public interface IGpsElementClient
  {
    bool Inititialize(IGpsElementServer gpsElementServer);
    MenuItem GetMenu(ref bool fAddToMainMenu);
    void OnPaint(GpsPaintManager gpsPaintManager, bool fOnBeginPaint);
    bool OnReadData(GpsDataEditor gpsDataEditor, string clientName, string innerXml);
    string OnWriteData(GpsDataEditor gpsDataEditor, out string clientName);
  }
}
