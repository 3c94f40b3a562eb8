using System.Windows.Forms;

namespace SoldeVex.Windows.Utilities
{
  /// <summary>
  /// The tree view of the SoldeVex dialogs.
  /// </summary>
  public class ExtendedTreeView : TreeView
  {
  }
}
