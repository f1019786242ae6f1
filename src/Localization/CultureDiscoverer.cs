/*
 * Finds which cultures have localized resources by scanning the subdirectories of a given folder.
 * A subdirectory counts when CultureInfo accepts its name as a culture and it holds at least one
 * .dll file. Discovery runs once, on the first use of any query member. The resulting table, keyed
 * by culture name, is kept for the object's lifetime, as are the sorted name lists built from it.
 * Each public member locks the instance before touching these caches.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;

namespace SyriFen.Localization
{
  /// <summary>
  /// This class can discover all cultures installed based on the
  /// resource dll file availability for that culture.
  /// You should use a separate class for culture selection.
  /// </summary>
  public class CultureDiscoverer
  {
    /// <summary>
    /// Sorted caches built on the first read and never cleared, so folders added later are not seen
    /// by this instance.
    /// </summary>
    string[] installedCultureNames;
    string[] installedCultureNativeNames;
    DirectoryInfo sateliteAssembliesLocation;
    /// <summary>
    /// Maps culture Name to CultureInfo; null until the first query, then filled once by
    /// UpdateInstalledCultures.
    /// </summary>
    Hashtable installedCultures;

    public CultureDiscoverer(string satelliteAssemblyLocation)
    {
      // The folder is not checked here; a missing folder only surfaces when discovery first calls
      // GetDirectories.
      sateliteAssembliesLocation = new DirectoryInfo(satelliteAssemblyLocation);
    }

    public string[] InstalledCultureNames
    {
      get
      {
        lock (this)
        {
          if (installedCultureNames == null)
          {
            ArrayList names = new ArrayList();
            foreach (CultureInfo culture in InstalledCulturesTable.Values)
              names.Add(culture.Name);

            names.Sort();
            installedCultureNames = (string[])names.ToArray(typeof(string));
          }

          return installedCultureNames;
        }
      }
    }

    public string[] InstalledCultureNativeNames
    {
      get
      {
        lock (this)
        {
          if (installedCultureNativeNames == null)
          {
            ArrayList nativeNames = new ArrayList();
            foreach (CultureInfo culture in InstalledCulturesTable.Values)
              nativeNames.Add(culture.NativeName);

            // Native names are sorted on their own, so position i here need not match position i
            // in InstalledCultureNames.
            nativeNames.Sort();
            installedCultureNativeNames = (string[])nativeNames.ToArray(typeof(string));
          }

          return installedCultureNativeNames;
        }
      }
    }

    public CultureInfo[] InstalledCultures
    {
      get
      {
        lock (this)
        {
          // A fresh array is built on each call, so callers may reorder it without affecting the
          // cached table.
          ICollection values = InstalledCulturesTable.Values;
          CultureInfo[] cultures = new CultureInfo[values.Count];
          values.CopyTo(cultures, 0);
          Array.Sort(cultures, new CultureInfoComparer());
          return cultures;
        }
      }
    }

    public bool IsLanguageForCultureInstalled(string cultureCode)
    {
      lock (this)
      {
        // Hashtable keys compare case-sensitively, so the code must use the Name form CultureInfo
        // produces, e.g. "en-US" rather than "en-us".
        return InstalledCulturesTable.ContainsKey(cultureCode);
      }
    }

    public static bool IsValidCultureCode(string cultureCode)
    {
      if (cultureCode == null)
        return false;

      try
      {
        // The object is built only as a test; an ArgumentException means the name is not a
        // recognised culture.
        new CultureInfo(cultureCode);
      }
      catch (ArgumentException)
      {
        return false;
      }
      return true;
    }

    /// <summary>
    /// Virtual so a subclass can supply cultures another way. The lock is re-entrant, since callers
    /// already hold it.
    /// </summary>
    protected virtual CultureInfo[] DiscoverInstalledCultures()
    {
      lock (this)
      {
        ArrayList installedCultures = new ArrayList();
        foreach (DirectoryInfo directory in sateliteAssembliesLocation.GetDirectories())
        {
          CultureInfo culture = null;
          try
          {
            culture = new CultureInfo(directory.Name);
          }
          catch (ArgumentException)
          {
            // Subdirectories whose names are not cultures are skipped.
            continue;
          }

          if (DirectoryHasSatelliteAssemblies(directory))
            installedCultures.Add(culture);
        }
        return (CultureInfo[])installedCultures.ToArray(typeof(CultureInfo));
      }
    }

    /// <summary>
    /// Not locked itself; every caller reaches it inside lock(this), which keeps the one-time fill
    /// from running twice.
    /// </summary>
    Hashtable InstalledCulturesTable
    {
      get
      {
        if (installedCultures == null)
          installedCultures = UpdateInstalledCultures();

        return installedCultures;
      }
    }

    static bool DirectoryHasSatelliteAssemblies(DirectoryInfo directory)
    {
      foreach (FileInfo file in directory.GetFiles("*.dll"))
      {
        // The "*.dll" pattern can also match longer extensions starting with .dll, so the
        // extension is compared again here, ignoring case.
        if (string.Compare(file.Extension, ".dll", true, CultureInfo.InvariantCulture) == 0)
          return true;
      }
      return false;
    }

    Hashtable UpdateInstalledCultures()
    {
      Hashtable cultures = new Hashtable();
      foreach (CultureInfo culture in DiscoverInstalledCultures())
        cultures[culture.Name] = culture;

      return cultures;
    }


    #region CultureInfoComparer

    class CultureInfoComparer : IComparer
    {
      public int Compare(object x, object y)
      {
        CultureInfo xCulture = x as CultureInfo;
        CultureInfo yCulture = y as CultureInfo;
        // Ordering is case-sensitive under the invariant culture.
        return string.Compare(xCulture.Name, yCulture.Name, false, CultureInfo.InvariantCulture);
      }
    }

    #endregion
  }
}
