// Stand-in for the plug-in API that the CaltaZo host ships (CaltaZo is not part of this project).
using System.Collections.Generic;
using SoldeVex.Windows.Utilities;

namespace SoldeVex.CaltaZo
{
  /// <summary>
  /// The host as its element clients see it.
  /// </summary>
  public interface IGpsElementServer
  {
    RegistryEntry GpsRegistryEntry { get; }
    /// <summary>
    /// Null while no document is open.
    /// </summary>
    IGpsDataEditor IGpsDataEditor { get; }
    List<GpsWaypoint> GpsWaypoints();
    List<GpsTrack> GpsTracks();
    void SetStatusBarText(string text);
  }
}
