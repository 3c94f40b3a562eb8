/*
 * Pairs a display label with any object, so a list box shows the label through ToString while the
 * item carries the object.
 */
namespace SoldeVex.Windows.Utilities
{
  public class ListBoxObject
  {
    private string m_listBoxLabel;
    private object m_object = null;

    public ListBoxObject(string listBoxLabel, object obj)
    {
      m_listBoxLabel = listBoxLabel; m_object = obj;
    }
    
    public object ItemObject { get { return m_object; } set { m_object = value; } }
    public string ListBoxLabel { get { return m_listBoxLabel; } }

    public override string ToString()
    {
      return m_listBoxLabel;
    }
  }
}
