/*
 * Event data carrying a PropertySpec and a value; handlers can replace the value, while the
 * property stays fixed.
 */
using System;

namespace SoldeVex.Windows.Utilities
{
  public class PropertySpecEventArgs : EventArgs
  {
    private PropertySpec property;
    private object val;

    public PropertySpecEventArgs(PropertySpec property, object val)
    {
      this.property = property;
      this.val = val;
    }

    public PropertySpec Property { get { return property; } }
    public object Value { get { return val; } set { val = value; } }
  }
}
