// Stand-in for the tile servers and Web Map Services the providers ask (not part of this project):
// a small HTTP server on 127.0.0.1 whose images are drawn from the request.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using System.Threading;

namespace MapServer
{
  public class MapServer
  {
    private readonly HttpListener m_listener = new HttpListener();

    public MapServer(int port)
    {
      m_listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
    }

    /// <summary>
    /// Serves on a background thread; false when the port is taken (a server runs there already).
    /// </summary>
    public bool Start()
    {
      try
      {
        m_listener.Start();
      }
      catch (Exception)
      {
        return false;
      }
      new Thread(Serve) { IsBackground = true }.Start();
      return true;
    }

    public void Run()
    {
      m_listener.Start();
      Console.WriteLine("MapServer: " + String.Join(" ", m_listener.Prefixes));
      Serve();
    }

    private void Serve()
    {
      while (m_listener.IsListening)
      {
        HttpListenerContext context = m_listener.GetContext();
        ThreadPool.QueueUserWorkItem(_ => Answer(context));
      }
    }

    private void Answer(HttpListenerContext context)
    {
      try
      {
        string[] path = context.Request.Url.AbsolutePath.Trim('/').Split('/');
        if (path.Length == 5 && path[0] == "tiles")
          Send(context, Tile(path[1], int.Parse(path[2]), int.Parse(path[3]), int.Parse(Path.GetFileNameWithoutExtension(path[4])), context.Request.UserAgent), ImageFormat.Png);
        else
          Wms.Answer(context);
      }
      catch (Exception ex)
      {
        context.Response.StatusCode = 400;
        byte[] text = System.Text.Encoding.UTF8.GetBytes(ex.Message);
        context.Response.OutputStream.Write(text, 0, text.Length);
      }
      context.Response.Close();
    }

    public static void Send(HttpListenerContext context, Image image, ImageFormat format)
    {
      using (MemoryStream stream = new MemoryStream())
      {
        image.Save(stream, format);
        context.Response.ContentType = format.Equals(ImageFormat.Png) ? "image/png" : format.Equals(ImageFormat.Jpeg) ? "image/jpeg" : "image/gif";
        context.Response.OutputStream.Write(stream.GetBuffer(), 0, (int)stream.Length);
      }
      image.Dispose();
    }

    /// <summary>
    /// A 256×256 tile: the map's colour, the tile's border and its z/x/y. Maps whose name starts
    /// with "overlay" are drawn on a transparent ground. A request without a user agent is refused.
    /// </summary>
    public static Bitmap Tile(string name, int z, int x, int y, string userAgent)
    {
      if (String.IsNullOrEmpty(userAgent) || x < 0 || y < 0 || x >= 1 << z || y >= 1 << z)
        throw new ArgumentException("Keine Kachel " + name + "/" + z + "/" + x + "/" + y);
      Bitmap bitmap = new Bitmap(256, 256, PixelFormat.Format32bppArgb);
      using (Graphics g = Graphics.FromImage(bitmap))
      {
        bool overlay = name.StartsWith("overlay");
        int hash = name.GetHashCode() & 0x7f;
        if (!overlay)
          g.Clear(Color.FromArgb(255, 128 + hash, 200 - hash / 2, 150 + (z * 7) % 100));
        g.DrawRectangle(overlay ? Pens.Red : Pens.Gray, 0, 0, 255, 255);
        g.DrawString(name + " " + z + "/" + x + "/" + y, SystemFonts.DefaultFont, Brushes.Black, 4, 4);
      }
      return bitmap;
    }
  }
}
