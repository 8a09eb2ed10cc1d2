namespace PathUtilities
{
  using System;
  using System.IO;
  using Delimiters;
  using jc;

  internal static class PathHelper
  {
    /// <summary>
    /// Turns a path into its extended-length form. For example, "C:\a" becomes "\\?\C:\a" and
    /// "\\srv\share" becomes "\\?\UNC\srv\share". A relative path is first resolved against the
    /// current directory.
    /// </summary>
    public static string NormalizeLongPath(string unextendedPath)
    {
      // Make the path absolute if it is not fully qualified.
      if (!IsFullyQualified(unextendedPath))
      {
        unextendedPath = Path.Combine(Environment.CurrentDirectory, unextendedPath);
      }

      if (RuntimeContext.IsLongPathSupported)
      {
        // The runtime handles extended paths itself.
        return unextendedPath;
      }


      // Correct slashes since extended paths only accept backslash.
      unextendedPath = unextendedPath.Replace('/', '\\');

      // Check for \\?\UNC\.
      if (unextendedPath.StartsWith(@"\\", StringComparison.OrdinalIgnoreCase))
      {
        // Index 3 is the backslash of a "\\?\" or "\\.\" prefix. Index 2 tells the two apart.
        if (unextendedPath.Length >= 4 && unextendedPath[3] == '\\')
        {
          if (unextendedPath[2] == '?')
          {
            // Path is already extended.
            return unextendedPath;
          }
          else if (unextendedPath[2] == '.')
          {
            // Path is \\.\UNC\.
            return @"\\?" + unextendedPath.Substring(3);
          }
        }

        // Path probably looks like \\Share\directory, \\SomeMachine\Share\directory, \\LocalMachine\Share\directory, or \\.\Share\directory.
        return @"\\?\UNC\" + unextendedPath.Substring(2);
      }

      return @"\\?\" + unextendedPath;
    }

    public static bool IsExtendedDrivePath(string path)
    {
      string extendedPath = NormalizeLongPath(path);
      if (!extendedPath.StartsWith(@"\\", StringComparison.Ordinal))
      {
        extendedPath = @"\\?\" + extendedPath.Replace('/', '\\');
      }

      // Local path with root
      if (extendedPath.Length == @"\\?\C:\".Length && extendedPath.StartsWith(@"\\?\", StringComparison.OrdinalIgnoreCase) && extendedPath[5] == ':' && extendedPath[6] == '\\')
      {
        return true;
      }
      else
      {
        return false;
      }
    }

    public static string GetDrivePrefix(string path)
    {
      string extendedPath = NormalizeLongPath(path);
      if (!extendedPath.StartsWith(@"\\", StringComparison.Ordinal))
      {
        extendedPath = @"\\?\" + extendedPath.Replace('/', '\\');
      }

      // Local path with root
      if (extendedPath.StartsWith(@"\\?\", StringComparison.OrdinalIgnoreCase) && extendedPath[5] == ':' && extendedPath[6] == '\\')
      {
        // For "\\?\C:\dir" this returns "C:\".
        return extendedPath.Substring(4, 3);
      }

      return null;
    }

    public static string GetExtension(string path)
    {
      int i = path.Length;
      // The scan runs backwards, so only the last dot counts. It stops at a separator, so a dot in
      // a directory name is ignored. For "a.b\c" it returns an empty string.
      for (int j = i; --j >= 0; )
      {
        char ch = path[j];
        if (ch == '.')
        {
          return path.Substring(j, i - j);
        }
        if (ch == Path.DirectorySeparatorChar || ch == Path.AltDirectorySeparatorChar || ch == Path.VolumeSeparatorChar)
        {
          break;
        }
      }
      return string.Empty;
    }

    public static bool MatchesExtensionFilter(string sourceFilePath, string fileExtensions)
    {
      bool match = false;
      string extension = GetExtension(sourceFilePath);
      // if either one is null or empty, there is no match
      if (!string.IsNullOrEmpty(extension) && !string.IsNullOrEmpty(fileExtensions))
      {
        // Each entry in the filter must end with ";". For example, ".txt;" matches "x.TXT", and
        // "*;" or "*.*;" matches any file that has an extension.
        if (fileExtensions.IndexOf("*;", StringComparison.OrdinalIgnoreCase) != -1
            || fileExtensions.IndexOf("*.*;", StringComparison.OrdinalIgnoreCase) != -1
            || fileExtensions.IndexOf(extension + ";", StringComparison.OrdinalIgnoreCase) != -1)
        {
          match = true;
        }
      }

      return match;
    }

    public static string CombinePaths(string path1, string path2)
    {
      return Path.Combine(path1, path2);
    }
    public static string GetFileName(string path)
    {
      // if the path contains the DirectorySeparatorChar or VolumeSeparatorChar as the last char
      // there is no Filename -> return string.empty
      if (string.IsNullOrEmpty(path) || IsDirectorySeparator(path[path.Length - 1]) || path[path.Length - 1] == Path.VolumeSeparatorChar)
      {
        return string.Empty;
      }
      else
      {
        // else search for the last indexOfAny - DirectorySeparator or VolumSeparator - plus 1 = FileName starts
        for (int i = path.Length - 1; i >= 0; i--)
        {
          char ch = path[i];
          if (IsDirectorySeparator(ch) || ch == Path.VolumeSeparatorChar)
          {
            return path.Substring(i + 1);
          }
        }
        // if no DirectorySeparator or VolumSeparator is available in the path, the path is already a fileName
        return path;
      }
    }

    public static string GetFileNameWithoutExtension(string path)
    {
      return Path.GetFileNameWithoutExtension(GetFileName(path));
    }

    public static string GetParentDirectory(string path)
    {
      string[] values = null;
      string parent;

      // An empty path throws, but a null path only returns null.
      if (path == string.Empty)
      {
        throw new ArgumentException("path");
      }
      else if (path == null)
      {
        return null;
      }

      values = path.Split(PathSeparators.BackSlashChars);
      if (values.Length < 2)
      {
        return null;
      }

      // The split of "\\Server\Share" gives 4 parts, so a UNC share root also has no parent.
      if (path.StartsWith(@"\\", StringComparison.OrdinalIgnoreCase) && values.Length <= 4)
      {
        // Either "\\" or "\\ServerName" or "\\ServerName\" has no parent.
        return null;
      }

      if (path.StartsWith(@"\", StringComparison.OrdinalIgnoreCase) && values.Length == 2 && values[1] == string.Empty)
      {
        // "\" has no parent.
        return null;
      }

      if (values.Length == 2 && values[1] == string.Empty)
      {
        // A drive letter with directory separator char like "C:\" has no parent.
        return null;
      }

      parent = String.Join(@"\", values, 0, values.Length - 1);
      // When only a drive is left, such as "C:", a trailing backslash is added to make it "C:\".
      if (!parent.Contains(@"\"))
      {
        parent = parent + @"\";
      }
      return parent;
    }

    public static bool IsDirectorySeparator(char ch)
    {
      if (ch == Path.DirectorySeparatorChar || ch == Path.AltDirectorySeparatorChar)
      {
        return true;
      }
      else
      {
        return false;
      }
    }

    public static bool IsUncRoot(string path)
    {
      // Matches an exact root path that looks like \\ServerName\ShareName.
      // Cannot be used to validate if root path is valid.

      if (path.Length == @"C:".Length && path[1] == ':')
      {
        return true;
      }

      if (path.StartsWith(@"\\", StringComparison.Ordinal))
      {
        string rest = path.Substring(@"\\".Length);
        int index = rest.IndexOf('\\');
        if (index != -1)
        {
          rest = rest.Substring(index + 1); // Ignore ServerName\
          // For "\\srv\share" the remainder is "share", with no further backslash, so this returns
          // true.
          return rest.IndexOf('\\') == -1; // Make sure no additonal directories exist.
        }

        return true;
      }

      return false;
    }

    public static bool IsFullyQualified(string path)
    {
      return Paths2.PathHelper.IsFullyQualified(path);
    }
  }
}
