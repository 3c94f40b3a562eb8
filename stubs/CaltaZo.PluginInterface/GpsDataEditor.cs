// Stand-in for the plug-in API that the CaltaZo host ships (CaltaZo is not part of this project).
using System;
using System.Collections.Generic;
using SoldeVex.Mathematics;

namespace SoldeVex.CaltaZo
{
  /// <summary>
  /// The host's open document: waypoints and tracks in one coordinate system, the map centre and
  /// scale. Redraw, background and profile requests go to the host through the events.
  /// </summary>
  public class GpsDataEditor : IGpsDataEditor
  {
    /// <summary>
    /// Metres on the screen per pixel at scale 1:1 (96 pixels per inch).
    /// </summary>
    public const double MetresPerPixel = 0.0254 / 96;

    public readonly List<GpsWaypoint> Waypoints = new List<GpsWaypoint>();
    public readonly List<GpsTrack> Tracks = new List<GpsTrack>();
    public event EventHandler RedrawRequested, BackgroundRefreshRequested, ProfilesRefreshRequested;

    /// <summary>
    /// crsName is "UTM" (zone of refLon, with the zone in the millions of the easting),
    /// "EPSG:3857" or "LAEA-Europe".
    /// </summary>
    public GpsDataEditor(string crsName, double refLon)
    {
      Projection = Projection.Create(crsName == "UTM" ? "UTM" + UTM.ZoneOf(refLon).ToString() : crsName);
      if (Projection == null)
        throw new ArgumentException("Unbekanntes Koordinatensystem: " + crsName);
      GpsCenter = new Coordinates(0, 0);
      GpsScaleNumber = 25000;
    }

    public Projection Projection { get; private set; }

    /// <summary>
    /// The canvas's size in pixels, set by the host.
    /// </summary>
    public System.Drawing.Size CanvasSize { get; set; }

    public GpsPoint GpsPoint(double lon, double lat)
    {
      Projection.Transform(lon, lat);
      return new GpsPoint { Y = Projection.Y, X = Projection.X, Lon = lon, Lat = lat };
    }

    public Coordinates GpsCenter { get; set; }

    public void GpsCenterAt(double lon, double lat)
    {
      GpsPoint p = GpsPoint(lon, lat);
      GpsCenter = new Coordinates(p.Y, p.X);
    }

    public GpsRectangle GpsCurrentExtent
    {
      get { return new GpsRectangle { Width = CanvasSize.Width * GpsScaleNumber * MetresPerPixel, Height = CanvasSize.Height * GpsScaleNumber * MetresPerPixel }; }
    }

    public int GpsScaleNumber { get; set; }

    public void GpsRefreshBackground()
    {
      BackgroundRefreshRequested?.Invoke(this, EventArgs.Empty);
    }

    public void GpsRedraw()
    {
      RedrawRequested?.Invoke(this, EventArgs.Empty);
    }

    public void GpsRefreshClientProfiles()
    {
      ProfilesRefreshRequested?.Invoke(this, EventArgs.Empty);
    }
  }
}
