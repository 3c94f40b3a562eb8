// Stand-in for the CaltaZo host program (not part of this project): reads and writes GPX files.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;
using SoldeVex.CaltaZo;

namespace CaltaZo
{
  /// <summary>
  /// GPX 1.1 in and out of a GpsDataEditor. A trackpoint's speed (m/s) becomes its Velocity, with
  /// VelocityFaktorKmh 3.6; each element client's data stands in the gpx extensions as
  /// &lt;CaltaZoClient name="…"&gt;.
  /// </summary>
  public static class GpxFile
  {
    private const string Namespace = "http://www.topografix.com/GPX/1/1";

    public static GpsDataEditor Read(string xml, string crsName, out List<KeyValuePair<string, string>> clientData)
    {
      XmlDocument doc = new XmlDocument();
      doc.LoadXml(xml);
      XmlNodeList wpts = doc.SelectNodes("//*[local-name()='wpt']"), trks = doc.SelectNodes("//*[local-name()='trk']");
      XmlNode first = wpts.Count > 0 ? wpts[0] : doc.SelectSingleNode("//*[local-name()='trkpt']");
      GpsDataEditor editor = new GpsDataEditor(crsName, first == null ? 0 : Number(first, "@lon").Value);
      foreach (XmlNode wpt in wpts)
      {
        GpsWaypoint waypoint = Point<GpsWaypoint>(editor, wpt);
        waypoint.Name = Text(wpt, "name");
        waypoint.Cmt = Text(wpt, "cmt");
        waypoint.Desc = Text(wpt, "desc");
        waypoint.DateTimeUTC = Time(wpt);
        editor.Waypoints.Add(waypoint);
      }
      foreach (XmlNode trk in trks)
      {
        GpsTrack track = new GpsTrack { ID = editor.Tracks.Count + 1, Name = Text(trk, "name") ?? "Track " + (editor.Tracks.Count + 1).ToString() };
        GpsTrackpoint last = null;
        foreach (XmlNode trkpt in trk.SelectNodes(".//*[local-name()='trkpt']"))
        {
          GpsTrackpoint trackpoint = Point<GpsTrackpoint>(editor, trkpt);
          trackpoint.Track = track;
          trackpoint.DateTimeUTC = Time(trkpt);
          XmlNode speed = trkpt.SelectSingleNode(".//*[local-name()='speed']");
          if (speed != null)
          {
            trackpoint.Velocity = speed.InnerText.Trim();
            track.VelocityFaktorKmh = 3.6;
          }
          if (last == null)
            track.FirstTrackpoint = trackpoint;
          else
            last.Next = trackpoint;
          last = trackpoint;
        }
        editor.Tracks.Add(track);
      }
      clientData = new List<KeyValuePair<string, string>>();
      foreach (XmlNode client in doc.SelectNodes("//*[local-name()='CaltaZoClient']"))
        clientData.Add(new KeyValuePair<string, string>(client.Attributes["name"].Value, client.InnerXml));
      return editor;
    }

    public static string Write(GpsDataEditor editor, IEnumerable<KeyValuePair<string, string>> clientData)
    {
      MemoryStream stream = new MemoryStream();
      using (XmlWriter w = XmlWriter.Create(stream, new XmlWriterSettings { Indent = true, Encoding = new UTF8Encoding(false) }))
      {
        w.WriteStartElement("gpx", Namespace);
        w.WriteAttributeString("version", "1.1");
        w.WriteAttributeString("creator", "CaltaZo");
        foreach (GpsWaypoint waypoint in editor.Waypoints)
        {
          StartPoint(w, "wpt", waypoint, waypoint.DateTimeUTC);
          foreach (var element in new[] { new[] { "name", waypoint.Name }, new[] { "cmt", waypoint.Cmt }, new[] { "desc", waypoint.Desc } })
            if (element[1] != null)
              w.WriteElementString(element[0], Namespace, element[1]);
          w.WriteEndElement();
        }
        foreach (GpsTrack track in editor.Tracks)
        {
          w.WriteStartElement("trk", Namespace);
          w.WriteElementString("name", Namespace, track.Name);
          w.WriteStartElement("trkseg", Namespace);
          for (GpsTrackpoint p = track.FirstTrackpoint; p != null; p = (GpsTrackpoint)p.Next)
          {
            StartPoint(w, "trkpt", p, p.DateTimeUTC);
            if (p.Velocity != null)
            {
              w.WriteStartElement("extensions", Namespace);
              w.WriteElementString("speed", Namespace, p.Velocity);
              w.WriteEndElement();
            }
            w.WriteEndElement();
          }
          w.WriteEndElement();
          w.WriteEndElement();
        }
        w.WriteStartElement("extensions", Namespace);
        foreach (var client in clientData)
        {
          w.WriteStartElement("CaltaZoClient", Namespace);
          w.WriteAttributeString("name", client.Key);
          w.WriteRaw(client.Value ?? "");
          w.WriteEndElement();
        }
        w.WriteEndElement();
        w.WriteEndElement();
      }
      return Encoding.UTF8.GetString(stream.ToArray());
    }

    private static T Point<T>(GpsDataEditor editor, XmlNode node) where T : GpsPoint, new()
    {
      GpsPoint p = editor.GpsPoint(Number(node, "@lon").Value, Number(node, "@lat").Value);
      return new T { X = p.X, Y = p.Y, Lon = p.Lon, Lat = p.Lat };
    }

    private static void StartPoint(XmlWriter w, string name, GpsPoint p, DateTime? time)
    {
      w.WriteStartElement(name, Namespace);
      w.WriteAttributeString("lat", p.Lat.ToString("R", CultureInfo.InvariantCulture));
      w.WriteAttributeString("lon", p.Lon.ToString("R", CultureInfo.InvariantCulture));
      if (time.HasValue)
        w.WriteElementString("time", Namespace, time.Value.ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture));
    }

    private static string Text(XmlNode node, string name)
    {
      XmlNode child = node.SelectSingleNode("*[local-name()='" + name + "']");
      return child == null ? null : child.InnerText;
    }

    private static double? Number(XmlNode node, string xpath)
    {
      XmlNode n = node.SelectSingleNode(xpath);
      return n == null ? (double?)null : Double.Parse(n.Value ?? n.InnerText, CultureInfo.InvariantCulture);
    }

    private static DateTime? Time(XmlNode node)
    {
      string text = Text(node, "time");
      return text == null ? (DateTime?)null : DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);
    }
  }
}
