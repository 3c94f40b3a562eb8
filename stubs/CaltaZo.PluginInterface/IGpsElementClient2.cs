// Stand-in for the plug-in API that the CaltaZo host ships (CaltaZo is not part of this project).
using System.Windows.Forms;

namespace SoldeVex.CaltaZo
{
  public interface IGpsElementClient2
  {
    ToolStripMenuItem GetToolStripMenu(ref bool fAddToMainMenu);
  }
}
