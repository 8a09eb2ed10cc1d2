/*
 * Represents a .NET Framework version as a major.minor Version plus a name made of "v" followed by
 * that version. Parse turns strings such as "v2.0.50727" into these objects, and GetKnownVersions
 * returns the parsed forms of three fixed strings. The framework install root is read from the
 * registry value InstallRoot and kept in a static field.
 */
namespace VersionInfo
{
  using System;
  using System.Collections.Generic;
  using System.Globalization;
  using Microsoft.Win32;
  using sv;


  internal class FrameworkVersion
  {
    private static string netFXRegistryRoot;
    private Version frameworkVersion;
    private string versionName;

    private FrameworkVersion(Version frameworkVersion, string versionName)
    {
      if (frameworkVersion == null)
      {
        throw new ArgumentNullException("version");
      }

      if (string.IsNullOrEmpty("versionName"))
      {
        throw new ArgumentNullException("versionName");
      }

      this.frameworkVersion = frameworkVersion;
      this.versionName = versionName;
    }

    public bool IsVersion2OrLater
    {
      get
      {
        return frameworkVersion.Major >= 2;
      }
    }

    public string VersionName
    {
      get { return versionName; }
    }

    /// <summary>
    /// Cached only once the registry lookup returns a non-null value; a null result is looked up
    /// again on the next access.
    /// </summary>
    private static string NetFXRegistryRoot
    {
      get
      {
        if (netFXRegistryRoot == null)
        {
          netFXRegistryRoot = RegistryReader.GetValue(Microsoft.Win32.Registry.LocalMachine, @"Software\Microsoft\.NETFramework", "InstallRoot");
        }
        return netFXRegistryRoot;
      }
    }

    /// <summary>
    /// Framework version
    /// </summary>
    public Version Version
    {
      get
      {
        return frameworkVersion;
      }
    }

    /// <summary>
    /// Example: "v2.0.50727" drops its first character and splits into "2", "0" and "50727"; only
    /// 2.0 is kept, named "v2.0". Null or empty input returns null, and so does a string with no
    /// dot such as "v4". The first character is skipped whatever it is, and non-numeric parts make
    /// int.Parse throw.
    /// </summary>
    internal static FrameworkVersion Parse(string versionString)
    {
      if (!string.IsNullOrEmpty(versionString))
      {
        // We only support versions of the form vM.m; further parts are ignored.
        Version firstValidInstalledVersion = null;
        string[] parsedVersionString = versionString.Substring(1).Split('.');
        if (parsedVersionString.Length > 1)
        {
          firstValidInstalledVersion = new Version(int.Parse(parsedVersionString[0], CultureInfo.InvariantCulture), int.Parse(parsedVersionString[1], CultureInfo.InvariantCulture));
        }

        // Did we find a valid version? If so, return it.
        if (firstValidInstalledVersion != null)
        {
          return new FrameworkVersion(firstValidInstalledVersion, "v" + firstValidInstalledVersion.ToString());
        }
      }

      return null;
    }

    /// <summary>
    /// The list holds versions 2.0, 3.0 and 3.5, named "v2.0", "v3.0" and "v3.5".
    /// </summary>
    internal static IEnumerable<FrameworkVersion> GetKnownVersions()
    {
      return new List<FrameworkVersion>
             {
               Parse("v2.0.50727"),
               Parse("v3.0"),
               Parse("v3.5")
             };
    }
  }
}
