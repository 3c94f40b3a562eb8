/*
 * Wraps a raw integer window handle as an IWin32Window, usable where an owner window is required.
 */
using System;
using System.Windows.Forms;

namespace SoldeVex.Windows.Utilities
{
  public class TemporaryOwner : IWin32Window
  {
    protected IntPtr m_hwndPtr;
    IntPtr IWin32Window.Handle { get { return m_hwndPtr; } }

    public TemporaryOwner(int hwnd)
    {
      m_hwndPtr = new IntPtr(hwnd);
    }
  }
}
