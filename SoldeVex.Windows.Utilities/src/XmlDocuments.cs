namespace SoldeVex.Utilities
{
  public static class XmlDocuments
  {
    /// <summary>
    /// The plain success response: a CaltaZo response with Result 0.
    /// </summary>
    public static string MakeResponse()
    {
      XmlStringWriter xmlWriter = new XmlStringWriter("ISO-8859-1");
      return xmlWriter.InitialString + xmlWriter.OpenTag("CaltaZoResponse") + xmlWriter.InlineTag("Result", 0) + xmlWriter.CloseTag();
    }
  }
}
