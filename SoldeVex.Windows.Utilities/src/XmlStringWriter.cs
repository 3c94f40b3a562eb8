/*
 * Builds XML as strings that the caller joins in order. InitialString gives the declaration.
 * OpenTag pushes its name on a stack that CloseTag pops, so CloseTag calls must follow the nesting
 * of the OpenTag calls. Text and attribute values are escaped; names are not.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Security;
using System.Text;

namespace SoldeVex.Utilities
{
  /// <summary>
  /// Writes XML text piece by piece; CloseTag closes the tag that OpenTag opened last.
  /// </summary>
  public class XmlStringWriter
  {
    private readonly string m_encoding;
    private readonly Stack<string> m_openTags = new Stack<string>();

    public XmlStringWriter()
      : this("UTF-8")
    {
    }

    public XmlStringWriter(string encoding)
    {
      m_encoding = encoding;
    }

    public string InitialString
    {
      get { return "<?xml version=\"1.0\" encoding=\"" + m_encoding + "\"?>"; }
    }

    public string OpenTag(string name, params string[] attributes)
    {
      m_openTags.Push(name);
      return Tag(name, attributes) + ">";
    }

    public string InlineTag(string name, object value)
    {
      return "<" + name + ">" + Escape(Convert.ToString(value, CultureInfo.InvariantCulture)) + "</" + name + ">";
    }

    public string Output(string name, params string[] attributes)
    {
      return Tag(name, attributes) + "/>";
    }

    public string CloseTag()
    {
      // Pop throws when no tag is open, so each CloseTag needs an earlier OpenTag.
      return "</" + m_openTags.Pop() + ">";
    }

    private static string Tag(string name, string[] attributes)
    {
      StringBuilder sb = new StringBuilder("<" + name);
      // Attributes come as name, value pairs. A lone last entry is dropped: three entries write
      // one attribute.
      for (int i = 0; i + 1 < attributes.Length; i += 2)
        sb.Append(" " + attributes[i] + "=\"" + Escape(attributes[i + 1]) + "\"");
      return sb.ToString();
    }

    private static string Escape(string text)
    {
      return SecurityElement.Escape(text ?? "");
    }
  }
}
