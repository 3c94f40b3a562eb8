using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;

namespace SoldeVex.Utilities
{
  /// <summary>
  /// Starts a registered class by ProgId, Guid or name. There is no COM here, so the class is
  /// looked for in the assemblies loaded and in the DLLs beside the program.
  /// </summary>
  public class AppHelper
  {
    private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

    private readonly string m_programDirectory = AppDomain.CurrentDomain.BaseDirectory;

    public bool IsValid
    {
      get { return Directory.Exists(m_programDirectory); }
    }

    /// <summary>
    /// Creates the class whose ProgId, Guid or name equals name; null when there is none.
    /// </summary>
    public object StartApplication(string name)
    {
      Type type = FindType(name);
      return type == null ? null : Activator.CreateInstance(type);
    }

    private Type FindType(string name)
    {
      Guid guid;
      bool fGuid = Guid.TryParse(name, out guid);
      foreach (Assembly assembly in Assemblies())
        foreach (Type type in Types(assembly))
        {
          if (!type.IsClass || type.IsAbstract || !type.IsPublic)
            continue;
          ProgIdAttribute progId = (ProgIdAttribute)Attribute.GetCustomAttribute(type, typeof(ProgIdAttribute));
          GuidAttribute guidAttribute = (GuidAttribute)Attribute.GetCustomAttribute(type, typeof(GuidAttribute));
          if ((progId != null && progId.Value == name) || type.FullName == name || type.Name == name ||
              (fGuid && guidAttribute != null && new Guid(guidAttribute.Value) == guid))
            return type;
        }
      return null;
    }

    private IEnumerable<Assembly> Assemblies()
    {
      List<Assembly> assemblies = AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).ToList();
      foreach (string dll in Directory.GetFiles(m_programDirectory, "*.dll"))
      {
        if (assemblies.Any(a => String.Equals(a.GetName().Name, Path.GetFileNameWithoutExtension(dll), StringComparison.OrdinalIgnoreCase)))
          continue;
        try {
          assemblies.Add(Assembly.LoadFrom(dll));
        } catch (Exception ex) {
          log.Debug(dll, ex);
        }
      }
      return assemblies;
    }

    private static IEnumerable<Type> Types(Assembly assembly)
    {
      try {
        return assembly.GetTypes();
      } catch (ReflectionTypeLoadException ex) {
        return ex.Types.Where(t => t != null);
      } catch {
        return new Type[0];
      }
    }
  }
}
