namespace SoldeVex.Utilities
{
  /// <summary>
  /// A child window that is handed the registry entry of its owner.
  /// </summary>
  public interface IExtendedChild
  {
    SoldeVex.Windows.Utilities.RegistryEntry RegistryEntry { set; }
  }
}
