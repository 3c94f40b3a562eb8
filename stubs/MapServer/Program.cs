// Stand-in for the tile servers and Web Map Services the providers ask (not part of this project).
namespace MapServer
{
  public static class Program
  {
    /// <summary>
    /// MapServer.exe [port]: serves on 127.0.0.1 until it is ended.
    /// </summary>
    public static void Main(string[] args)
    {
      new MapServer(args.Length > 0 ? int.Parse(args[0]) : 8480).Run();
    }
  }
}
