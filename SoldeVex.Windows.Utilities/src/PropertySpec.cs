namespace SoldeVex.Windows.Utilities
{
  /// <summary>
  /// A property that PropertySpecEventArgs carries with its value.
  /// </summary>
  public class PropertySpec
  {
  }
}
