// Stand-in for the CaltaZo host program (not part of this project).
using System;
using System.Windows.Forms;

namespace CaltaZo
{
  public static class Program
  {
    /// <summary>
    /// CaltaZo.exe [file.gpx]; the coordinate system comes from CALTAZO_CRS ("UTM" if unset,
    /// "EPSG:3857" or "LAEA-Europe").
    /// </summary>
    [STAThread]
    public static void Main(string[] args)
    {
      log4net.Config.BasicConfigurator.Configure();
      Application.EnableVisualStyles();
      MainForm mainForm = new MainForm(Environment.GetEnvironmentVariable("CALTAZO_CRS") ?? "UTM");
      if (args.Length > 0)
        mainForm.Load += (s, e) => mainForm.OpenFile(args[0]);
      Application.Run(mainForm);
    }
  }
}
