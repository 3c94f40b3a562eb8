/*
 * Reads and writes one application's per-user settings in the registry. Every call opens its key
 * anew and disposes it, so no handle is kept between calls. KeyOf splits a backslashed name into
 * subkey and value name for all reads, writes and deletes. Writes create missing keys. Reads of a
 * missing key give the default, and deletes do nothing.
 */
using System;
using Microsoft.Win32;

namespace SoldeVex.Windows.Utilities
{
  /// <summary>
  /// Values of an application under HKEY_CURRENT_USER\Software\SoldeVex\applicationName. A name
  /// with backslashes, e.g. "OSM\osm_dns", addresses a value in a subkey.
  /// </summary>
  public class RegistryEntry
  {
    private readonly string m_keyName;

    public RegistryEntry(string applicationName)
    {
      m_keyName = @"Software\SoldeVex\" + applicationName;
    }

    public string GetValue(string name, string defaultValue)
    {
      object value = Read(name);
      return value == null ? defaultValue : value.ToString();
    }

    public bool GetValue(string name, bool defaultValue)
    {
      object value = Read(name);
      // Booleans are stored as a DWORD 0 or 1, and any nonzero number reads as true.
      return value == null ? defaultValue : Convert.ToInt32(value) != 0;
    }

    public void SetValue(string name, string value)
    {
      string valueName;
      using (RegistryKey key = Registry.CurrentUser.CreateSubKey(KeyOf(name, out valueName)))
        key.SetValue(valueName, value ?? "");
    }

    public void SetValue(string name, bool value)
    {
      string valueName;
      using (RegistryKey key = Registry.CurrentUser.CreateSubKey(KeyOf(name, out valueName)))
        key.SetValue(valueName, value ? 1 : 0, RegistryValueKind.DWord);
    }

    public void DeleteValue(string name)
    {
      string valueName;
      using (RegistryKey key = Registry.CurrentUser.OpenSubKey(KeyOf(name, out valueName), true))
        if (key != null)
          key.DeleteValue(valueName, false);
    }

    /// <summary>
    /// The names of the values under subKey; defaultValue when the subkey does not exist.
    /// </summary>
    public string[] GetSubValueList(string subKey, string[] defaultValue)
    {
      using (RegistryKey key = Registry.CurrentUser.OpenSubKey(m_keyName + @"\" + subKey))
        return key == null ? defaultValue : key.GetValueNames();
    }

    private object Read(string name)
    {
      string valueName;
      using (RegistryKey key = Registry.CurrentUser.OpenSubKey(KeyOf(name, out valueName)))
        return key == null ? null : key.GetValue(valueName);
    }

    private string KeyOf(string name, out string valueName)
    {
      // For "OSM\osm_dns", pos is 3, the value name is osm_dns and the key ends in \OSM. Without a
      // backslash pos is -1, so Substring(0) keeps the whole name.
      int pos = name.LastIndexOf('\\');
      valueName = name.Substring(pos + 1);
      return pos < 0 ? m_keyName : m_keyName + @"\" + name.Substring(0, pos);
    }
  }
}
