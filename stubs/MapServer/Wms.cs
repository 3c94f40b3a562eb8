// Stand-in for the Web Map Services the WMS provider asks (not part of this project): WMS 1.1.1
// GetCapabilities and GetMap.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Net;
using System.Text;

namespace MapServer
{
  public static class Wms
  {
    private static readonly string[] s_layers = { "strassen", "gewaesser", "orte" };

    /// <summary>
    /// The query of the last GetMap request.
    /// </summary>
    public static string LastGetMap;

    public static void Answer(HttpListenerContext context)
    {
      var query = context.Request.QueryString;
      string request = query.AllKeys.Where(k => k != null && k.ToUpperInvariant() == "REQUEST").Select(k => query[k]).FirstOrDefault();
      Func<string, string> param = name => query.AllKeys.Where(k => k != null && k.ToUpperInvariant() == name).Select(k => query[k]).FirstOrDefault();
      if (request == "GetCapabilities")
        Send(context, Capabilities(context.Request.Url.GetLeftPart(UriPartial.Path)), "application/vnd.ogc.wms_xml");
      else if (request == "GetMap")
      {
        LastGetMap = context.Request.Url.Query;
        string[] layers = (param("LAYERS") ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
        string unknown = layers.FirstOrDefault(l => !s_layers.Contains(l));
        // EXCEPTIONS is never read, so errors come back as XML even when the offered
        // application/vnd.ogc.se_inimage is asked for; a WMS 1.1.1 server would draw the error
        // into the image.
        if (unknown != null)
        {
          context.Response.StatusCode = 400;
          Send(context, "<?xml version=\"1.0\"?><ServiceExceptionReport version=\"1.1.1\"><ServiceException code=\"LayerNotDefined\">Unbekannte Ebene: " + unknown + "</ServiceException></ServiceExceptionReport>", "application/vnd.ogc.se_xml");
          return;
        }
        string format = param("FORMAT");
        // A missing or unoffered FORMAT falls back to PNG here, where a WMS 1.1.1 server answers
        // with an InvalidFormat exception.
        ImageFormat imageFormat = format == "image/jpeg" ? ImageFormat.Jpeg : format == "image/gif" ? ImageFormat.Gif : ImageFormat.Png;
        // SRS and BBOX are only written onto the image and are not checked.
        MapServer.Send(context, Map(int.Parse(param("WIDTH")), int.Parse(param("HEIGHT")), param("BBOX"), param("SRS"), layers), imageFormat);
      }
      else
        throw new ArgumentException("Unbekannte Anfrage: " + context.Request.Url.PathAndQuery);
    }

    private static void Send(HttpListenerContext context, string text, string contentType)
    {
      byte[] bytes = Encoding.UTF8.GetBytes(text);
      context.Response.ContentType = contentType;
      context.Response.OutputStream.Write(bytes, 0, bytes.Length);
    }

    /// <summary>
    /// A capabilities document with the licence texts, the GetMap formats and a layer tree whose
    /// children inherit SRS and boxes from the root.
    /// </summary>
    public static string Capabilities(string url)
    {
      string online = "<OnlineResource xmlns:xlink=\"http://www.w3.org/1999/xlink\" xlink:href=\"" + url + "?\"/>";
      return "<?xml version=\"1.0\" encoding=\"UTF-8\"?>" +
        "<WMT_MS_Capabilities version=\"1.1.1\"><Service><Name>OGC:WMS</Name><Title>Testdienst</Title>" +
        "<Abstract>Karten aus dem Testdienst.</Abstract>" + online + "<Fees>keine</Fees><AccessConstraints>Nur für Tests.</AccessConstraints></Service>" +
        "<Capability><Request><GetCapabilities><Format>application/vnd.ogc.wms_xml</Format></GetCapabilities>" +
        "<GetMap><Format>image/png</Format><Format>image/jpeg</Format><Format>image/gif</Format></GetMap></Request>" +
        "<Exception><Format>application/vnd.ogc.se_xml</Format><Format>application/vnd.ogc.se_inimage</Format></Exception>" +
        "<Layer><Title>Testkarte</Title><SRS>EPSG:4326 EPSG:25832 EPSG:25833</SRS><SRS>EPSG:32632</SRS><SRS>EPSG:3035</SRS>" +
        "<LatLonBoundingBox minx=\"5.5\" miny=\"47.0\" maxx=\"15.5\" maxy=\"55.5\"/>" +
        "<BoundingBox SRS=\"EPSG:25832\" minx=\"280000\" miny=\"5200000\" maxx=\"920000\" maxy=\"6110000\"/>" +
        "<Layer queryable=\"1\"><Name>strassen</Name><Title>Straßen</Title><ScaleHint min=\"0\" max=\"50\"/></Layer>" +
        "<Layer><Name>gewaesser</Name><Title>Gewässer</Title><LatLonBoundingBox minx=\"8.5\" miny=\"50.0\" maxx=\"14.5\" maxy=\"54.5\"/></Layer>" +
        "<Layer><Name>orte</Name><Title>Orte</Title><ScaleHint min=\"0.5\" max=\"500\"/></Layer>" +
        "</Layer></Capability></WMT_MS_Capabilities>";
    }

    /// <summary>
    /// The map: a ground colour from the SRS, one band per layer and the box written into it.
    /// </summary>
    public static Bitmap Map(int width, int height, string bbox, string srs, string[] layers)
    {
      Bitmap bitmap = new Bitmap(width, height, PixelFormat.Format32bppArgb);
      using (Graphics g = Graphics.FromImage(bitmap))
      {
        g.Clear(Color.FromArgb(255, 230, 225 + (srs ?? "").Length % 30, 200));
        for (int i = 0; i < layers.Length; i++)
          g.FillRectangle(new SolidBrush(Color.FromArgb(255, 60 * (Array.IndexOf(s_layers, layers[i]) + 1), 90, 160)), 0, i * 12, width, 8);
        g.DrawString(srs + " " + bbox, SystemFonts.DefaultFont, Brushes.Black, 4, height / 2);
      }
      return bitmap;
    }
  }
}
