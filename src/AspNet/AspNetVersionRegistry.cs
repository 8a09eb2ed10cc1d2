/*
 * Collects the ASP.NET versions registered on the machine into a set of "vMAJOR.MINOR" strings,
 * which HasVersion then checks. The constructor reads the native registry location and then the
 * Wow6432Node location once, so later registry changes are not seen. Subkeys that do not start
 * with a digit or do not parse as a Version are skipped.
 */
using System;
using Microsoft.Win32;
using jw;
using SetCollections;

namespace AspNet
{
    internal class AspNetVersionRegistry
    {
        SetCollection<string> _frameworkVersions = new SetCollection<string>(StringComparer.OrdinalIgnoreCase);

        internal AspNetVersionRegistry()
        {
            GetAspDotNetVersions(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\ASP.NET");
            GetAspDotNetVersions(@"HKEY_LOCAL_MACHINE\SOFTWARE\Wow6432Node\Microsoft\ASP.NET");
        }

        internal bool HasVersion(string targetVersion)
        {
            // Callers must pass the "v" prefix and only major.minor, such as "v4.0". The set was
            // built with an ordinal ignore-case comparer, so "V4.0" matches too.
            return _frameworkVersions.Contains(targetVersion);
        }

        private void GetAspDotNetVersions(string regkey)
        {
            using (var key = RegistryHelper.OpenKey(regkey, false, false, false))
            {
                // When OpenKey returns null, this location adds nothing to the set.
                if (key != null)
                {
                    string[] subNames = key.GetSubKeyNames();
                    for (int i = 0; i < subNames.Length; i++)
                    {
                        string name = subNames[i];
                        if (name.Length > 0 && Char.IsDigit(name[0]))
                        {
                            try
                            {
                                // The Version is built only to reject malformed names through the
                                // exceptions caught below; its value is not used.
                                Version version = new Version(name);

                                // For a subkey "4.0.30319" the parts are 4, 0 and 30319, so "v4.0"
                                // is stored and the build number is dropped.
                                string[] names = name.Split('.');
                                if (names.Length >= 2)
                                {
                                    var value = new System.Text.StringBuilder("v");
                                    value.Append(names[0]);
                                    value.Append('.');
                                    value.Append(names[1]);
                                    _frameworkVersions.SetItem(value.ToString());
                                }
                            }
                            catch (FormatException) { }
                            catch (OverflowException) { }
                            catch (ArgumentException) { }
                        }
                    }
                }
            }
        }
    }
}
