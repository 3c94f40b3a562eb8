// Stand-in for the plug-in API that the CaltaZo host ships (CaltaZo is not part of this project).
using System.Drawing;

namespace SoldeVex.CaltaZo
{
  /// <summary>
  /// A client that gives one value per trackpoint for the host's profile panel.
  /// </summary>
  public interface IGpsElementProfile
  {
    bool ProvidesProfileData { get; }
    int NumberOfDecimalDigits { get; }
    string Text { get; }
    Color Color { get; }
    double GetProfileData(GpsTrackpoint gpsTrackpoint);
    GpsTrack GpsTrack { set; }
  }
}
