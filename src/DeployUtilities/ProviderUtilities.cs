/*
 * Collects stateless helpers that deployment providers use to compare and rewrite targets, file
 * paths and SQL connection strings. The comparisons in AreSameTarget and the Matches… methods
 * start with plain text or regex checks. For database providers they fall back to
 * connection-string equality, and for others to path equality. Several helpers map the
 * ParameterStore's AppData, relative-path and content folders to |AppData|, |AppPath| and
 * |AppName| tokens and back; those that edit SyncRule matches work on regex-escaped folders,
 * because a rule's Match is a regular expression. ResolveTemplate fills {name} placeholders from
 * discovery sources and stored web values, other helpers build default SyncParameters tying
 * database connection text to local host URLs, and a pair wraps strings with the current user's
 * DPAPI key.
 */
namespace DeployUtilities
{
    using an;
    using App.Regex;
    using DatabaseDiscovery;
    using Delimiters;
    using Deployment.Options;
    using Deployment.Resources;
    using Deployment.Settings;
    using Deployment.SyncParameters;
    using hz;
    using ip;
    using kl;
    using Limits;
    using Options.Flags;
    using pb;
    using Phases;
    using rk;
    using SqlDatabases;
    using SyncRules;
    using System;
    using System.Collections.Generic;
    using System.Data.SqlClient;
    using System.IO;
    using System.Security.Cryptography;
    using System.Text;
    using System.Text.RegularExpressions;
    using WebDeployment.Store;
    using wp;
    using zl;

    internal static class ProviderUtilities
    {
        /// <summary>
        /// Rewrites a name so it can serve as a file name: each character
        /// Path.GetInvalidFileNameChars reports becomes '+', except '/', which becomes a backslash,
        /// and the backslash itself, which is left alone. Where ':' is reported invalid, "a:b/c"
        /// turns into "a+b\c".
        /// </summary>
        internal static string SanitizeFileName(string filename)
        {
            char[] invalidFileNameChars = Path.GetInvalidFileNameChars();
            string str = filename;
            foreach (char ch in invalidFileNameChars)
            {
                switch (ch)
                {
                    case '/':
                        str = str.Replace(ch, '\\');
                        break;

                    default:
                        if (ch != '\\')
                        {
                            str = str.Replace(ch, '+');
                        }
                        break;
                }
            }
            return str;
        }

        /// <summary>
        /// Two settings name the same target only when both are non-null and their provider kind
        /// names match ignoring case. The paths are then tried in turn: case-insensitive text,
        /// connection-string equality when both kinds are database providers, and
        /// PathHelper.PathsEqual. The first check that passes returns true.
        /// </summary>
        internal static bool AreSameTarget(ProviderSettings locationEntry, ProviderSettings testEntry)
        {
            if ((locationEntry != null) && (testEntry != null) && string.Equals(locationEntry.ProviderKind.Name, testEntry.ProviderKind.Name, StringComparison.OrdinalIgnoreCase))
            {
                if (string.Equals(locationEntry.Path, testEntry.Path, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
                if (DeploymentProviderRegistry.IsDatabaseProvider(locationEntry.ProviderKind.Name) && DeploymentProviderRegistry.IsDatabaseProvider(testEntry.ProviderKind.Name) && ParseHelpers.ConnectionStringsEqual(locationEntry.Path, testEntry.Path))
                {
                    return true;
                }
                if (Paths2.PathHelper.PathsEqual(locationEntry.Path, testEntry.Path))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Builds text such as "Parameter 123456789" from NewUniqueId; since that id can be
        /// negative, the text may also contain a minus sign.
        /// </summary>
        internal static string UniqueParameterName
        {
            get
            {
                string str = "Parameter ";
                long uniqueNumberForString = NewUniqueId();
                return (str + uniqueNumberForString.ToString());
            }
        }

        /// <summary>
        /// Takes the first eight bytes of a fresh GUID as a signed 64-bit value, so results can be
        /// negative and their distinctness rests on the GUID's randomness, not on a counter.
        /// </summary>
        internal static long NewUniqueId()
        {
            Guid guid = Guid.NewGuid();
            return BitConverter.ToInt64(guid.ToByteArray(), 0);
        }

        internal static string GetHostName(string original)
        {
            if (string.IsNullOrEmpty(original))
            {
                return string.Empty;
            }
            original = original.Trim();
            if (!RegexHelper.IsMatchSafe(original, "^(h|f)t{1,2}ps?://"))
            {
                original = "http://" + original;
            }
            string host = null;
            try
            {
                UriBuilder builder = new UriBuilder(original);
                host = builder.Uri.Host;
            }
            catch (UriFormatException exception)
            {
                throw new Microsoft.Web.Deployment.DeploymentException(StringFormatter.Format(StringResources.DeploymentStoreServerDoesNotExist, new object[] { original }), exception);
            }
            return host;
        }

        /// <summary>
        /// Collects the text of every {...} run in order, duplicates included, each trimmed of
        /// PathSeparators.BraceChars; a run cannot contain '}', and a '{' with no closing brace is
        /// ignored. Null or empty input gives an empty list, which ResolveTemplate reads as having
        /// no placeholders.
        /// </summary>
        internal static List<string> ExtractPlaceholders(string value)
        {
            List<string> list = new List<string>();
            if (!string.IsNullOrEmpty(value))
            {
                Regex regex = new Regex("({[^}]*})");
                Match match = regex.Match(value);
                while (match.Success)
                {
                    string item = match.Groups[1].Value.Trim(PathSeparators.BraceChars);
                    list.Add(item);
                    match = match.NextMatch();
                }
            }
            return list;
        }

        internal static string StripHttpScheme(string original)
        {
            if (!string.IsNullOrEmpty(original) && Regex.IsMatch(original, "^(h|f)t{1,2}ps?://"))
            {
                return Regex.Replace(original, "^(h|f)t{1,2}ps?://", string.Empty);
            }
            return original;
        }

        /// <summary>
        /// When original starts with match, ignoring case, the remainder is joined to replace with
        /// CombineWindowsPath; otherwise original is returned as is.
        /// </summary>
        internal static string ReplaceDataDirectoryPrefix(string original, string match, string replace)
        {
            if (original.StartsWith(match, StringComparison.OrdinalIgnoreCase))
            {
                string str = original.Substring(match.Length);
                return Paths2.PathHelper.CombineWindowsPath(replace, str);
            }
            return original;
        }

        /// <summary>
        /// Only strings SqlDatabaseProvider.HasDataSource accepts are touched. An AttachDBFilename
        /// value takes priority; a SqlCe file's Data Source is rewritten only when AttachDBFilename
        /// is empty. Any such string is returned as re-serialized by SqlConnectionStringBuilder, so
        /// its formatting can differ from the input even when no |DataDirectory| prefix was
        /// present.
        /// </summary>
        internal static string ResolveDataDirectoryConnection(string connectionString, string newHost)
        {
            if (SqlDatabaseProvider.HasDataSource(connectionString))
            {
                SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder(connectionString);
                if (!string.IsNullOrEmpty(builder.AttachDBFilename))
                {
                    builder.AttachDBFilename = ReplaceDataDirectoryPrefix(builder.AttachDBFilename, @"|DataDirectory|", newHost);
                }
                else if (SqlDatabaseProvider.IsSqlCeFile(connectionString) && !string.IsNullOrEmpty(builder.DataSource))
                {
                    builder.DataSource = ReplaceDataDirectoryPrefix(builder.DataSource, @"|DataDirectory|", newHost);
                }
                return builder.ConnectionString;
            }
            return connectionString;
        }

        /// <summary>
        /// Case-insensitive linear search that reports the list's own spelling of the key, so
        /// callers can rebuild a placeholder exactly as written; on a miss foundKey is empty.
        /// </summary>
        internal static bool TryFindName(List<string> keys, string testKey, out string foundKey)
        {
            foundKey = string.Empty;
            foreach (string str in keys)
            {
                if (string.Equals(testKey, str, StringComparison.OrdinalIgnoreCase))
                {
                    foundKey = str;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// ResolveTemplate with placeholder names matched case-insensitively against source names.
        /// </summary>
        internal static string ResolveDefaultTemplate(DiscoveryEntry entry, string key, ParameterStore store)
        {
            return ResolveTemplate(entry, key, store, true);
        }

        /// <summary>
        /// Produces the value for a discovery entry starting from its ParamValue. The store may
        /// hold a ConfigFileTransaction under key, and its stored web values take precedence over
        /// the entry's own source values and ParamValue.
        /// </summary>
        internal static string ResolveTemplate(DiscoveryEntry entry, string key, ParameterStore store, bool matchNames)
        {
            string str = entry.ParamValue;
            string str2 = str;
            ConfigFileTransaction transaction;
            if (!store.TryGetProvider(key, out transaction))
            {
                transaction = null;
            }
            List<string> placeholders = ExtractPlaceholders(str);
            if (!string.IsNullOrEmpty(str) && (placeholders.Count > 0))
            {
                foreach (DatabaseSource source in entry.Sources)
                {
                    string str4 = string.Empty;
                    if ((transaction == null) || !transaction.TryGetWebValue(source.Name, out str4))
                    {
                        str4 = source.Value;
                    }
                    if (!string.IsNullOrEmpty(str4))
                    {
                        string name = source.Name;
                        // string.Replace is case-sensitive, so the placeholder must be rebuilt as
                        // written. TryFindName returns the template's own spelling,
                        // store.PairedNames maps the source name to another placeholder name, and
                        // the plain source name is the last resort. Without matchNames, only the
                        // source name is used.
                        if (matchNames && !TryFindName(placeholders, source.Name, out name) && !store.PairedNames.TryGetValue(source.Name, out name))
                        {
                            name = source.Name;
                        }
                        str2 = str2.Replace('{' + name + '}', str4);
                    }
                }
                // All-or-nothing: if any placeholder is still present, the result is empty, so
                // "Server={Host};Db={Db}" with an empty Db source yields "" rather than a
                // half-filled string.
                if (ExtractPlaceholders(str2).Count != 0)
                {
                    str2 = string.Empty;
                }
            }
            else
            {
                ParameterEntry parameterEntry;
                // With no placeholders, or an empty ParamValue, a stored web item for ParamName
                // replaces ParamValue outright when one exists.
                if ((transaction != null) && transaction.TryGetWebItem(entry.ParamName, out parameterEntry))
                {
                    str2 = parameterEntry.Value;
                }
            }
            return str2;
        }

        /// <summary>
        /// MatchesConnectionTarget with containment matching enabled.
        /// </summary>
        internal static bool IsMatchingConnection(SyncRule rule, string provider, string valueToMatch)
        {
            return MatchesConnectionTarget(rule, provider, valueToMatch, true);
        }

        /// <summary>
        /// A rule applies only when it is a ProviderPath rule whose scope covers provider. A null
        /// Match accepts any value; otherwise valueToMatch is tested against Match as a regular
        /// expression. For database providers the pattern is also unescaped back to
        /// connection-string text and compared with ConnectionStringMatches, when checkContains is
        /// set, and then with ConnectionStringsEqual, so a rule holding an escaped connection
        /// string can match even when the regex test fails.
        /// </summary>
        internal static bool MatchesConnectionTarget(SyncRule rule, string provider, string valueToMatch, bool checkContains)
        {
            if ((rule.Kind == Phase.ProviderPath) && rule.IsScopeMatch(provider))
            {
                if ((rule.Match == null) || RegexHelper.IsMatchSafe(valueToMatch, rule.Match))
                {
                    return true;
                }
                if (DeploymentProviderRegistry.IsDatabaseProvider(provider))
                {
                    string originalPath = RegexHelper.UnescapePattern(rule.Match);
                    if (checkContains && ParseHelpers.ConnectionStringMatches(originalPath, valueToMatch))
                    {
                        return true;
                    }
                    if (ParseHelpers.ConnectionStringsEqual(originalPath, valueToMatch))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Like MatchesConnectionTarget, but the rule's Match, with PathSeparators.DollarChars
        /// trimmed from both ends, is compared to valueToMatch with PathHelper.PathsEqual instead
        /// of as a regex; a null Match accepts any value.
        /// </summary>
        internal static bool MatchesHostTarget(SyncRule rule, string provider, string valueToMatch)
        {
            if ((rule.Kind == Phase.ProviderPath) && rule.IsScopeMatch(provider))
            {
                string trimmedMatch;
                if (rule.Match == null)
                {
                    trimmedMatch = string.Empty;
                }
                else
                {
                    trimmedMatch = rule.Match.Trim(PathSeparators.DollarChars);
                }
                if ((rule.Match == null) || Paths2.PathHelper.PathsEqual(trimmedMatch, valueToMatch))
                {
                    return true;
                }
            }
            return false;
        }

        internal static bool IsMatchingSource(string sourceProvider, string hostMatch, string pathMatch, string contentMatch)
        {
            return IsMatchingSourceTarget(sourceProvider, hostMatch, pathMatch, contentMatch, true);
        }

        /// <summary>
        /// sourceProvider is compared with pathMatch as provider names, and contentMatch with
        /// hostMatch as values, both ignoring case; a provider name mismatch gives false. For
        /// database providers, hostMatch is unescaped and the result rests only on the
        /// connection-string checks; for others, PathsEqual is the fallback.
        /// </summary>
        internal static bool IsMatchingSourceTarget(string sourceProvider, string hostMatch, string pathMatch, string contentMatch, bool checkContains)
        {
            if (string.Equals(sourceProvider, pathMatch, StringComparison.OrdinalIgnoreCase))
            {
                if (string.Equals(contentMatch, hostMatch, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
                if (DeploymentProviderRegistry.IsDatabaseProvider(pathMatch))
                {
                    hostMatch = RegexHelper.UnescapePattern(hostMatch);
                    if (checkContains && ParseHelpers.ConnectionStringMatches(hostMatch, contentMatch))
                    {
                        return true;
                    }
                    return ParseHelpers.ConnectionStringsEqual(hostMatch, contentMatch);
                }
                if (Paths2.PathHelper.PathsEqual(contentMatch, hostMatch))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// A component value is set only when componentName is non-empty and componentValue is not
        /// null, so an empty string value is still written.
        /// </summary>
        internal static ProviderSettings CreateProviderEntry(string providerName, string path, string componentName, string componentValue)
        {
            ProviderSettings settings = new ProviderSettings(providerName);
            settings.Path = path;
            if (!string.IsNullOrEmpty(componentName) && (componentValue != null))
            {
                settings.Components[componentName].Value = componentValue;
            }
            return settings;
        }

        internal static ProviderSettings CreateEntry(string providerName, string path)
        {
            return CreateProviderEntry(providerName, path, null, null);
        }

        internal static SyncParameter AddLocalHostBindings(string sitePath, SyncParameter parameter, string machineName)
        {
            sitePath = sitePath.Replace('\\', '/');
            sitePath = sitePath.Trim().Trim(new char[] { '/' });
            int index = sitePath.IndexOf('/');
            string appPath = string.Empty;
            if (index > 0)
            {
                appPath = sitePath.Substring(index).Trim(new char[] { '/' });
            }
            string[] hosts = new string[] { "localhost", "127.0.0.1", machineName };
            foreach (string host in hosts)
            {
                SyncRule rule = CreateDatabaseRule(host, appPath, string.Empty, true);
                if (!parameter.ContainsEntry(rule))
                {
                    parameter.AddEntry(rule);
                }
            }
            return parameter;
        }

        /// <summary>
        /// Creates a HostName-flagged parameter with a unique name and localized friendly name and
        /// description, already bound to this machine's local host URLs for sitePath.
        /// </summary>
        internal static SyncParameter CreateDefaultDatabaseSet(string sitePath)
        {
            string str = UniqueParameterName;
            string friendlyName = StringResources.Parameter_FriendlyName_MachineNameAndAppURL;
            string description = StringResources.Parameter_Description_MachineNameAndAppURL;
            string defaultValue = string.Empty;
            OptionFlags flags = OptionFlags.HostName;
            SyncParameter parameter = new SyncParameter(str, friendlyName, description, defaultValue, flags.ToString(), true);
            AddLocalHostBindings(sitePath, parameter, Environment.MachineName);
            return parameter;
        }

        /// <summary>
        /// Adds this machine's local host URL rules for sitePath to an existing parameter and
        /// returns it.
        /// </summary>
        internal static SyncParameter AddHostBindings(SyncParameter parameter, string sitePath)
        {
            AddLocalHostBindings(sitePath, parameter, Environment.MachineName);
            return parameter;
        }

        /// <summary>
        /// Creates a DefaultDatabase-flagged parameter with one TextFile rule scoped to dbFullSql,
        /// whose pattern matches text such as "DEFAULT_DATABASE = [master]," including the trailing
        /// comma.
        /// </summary>
        internal static SyncParameter CreateDefaultDatabaseReplacement()
        {
            string str = "Autogenerated Parameter to replace default db";
            string hint = "Autogenerated Parameter to replace default db";
            string kind = string.Empty;
            string sourceValue = string.Empty;
            SyncRule rule;
            OptionFlags flags = OptionFlags.DefaultDatabase;
            SyncParameter parameter = new SyncParameter(str, hint, kind, sourceValue, flags.ToString(), true);
            rule = new SyncRule(Phase.TextFile, "dbFullSql", @"DEFAULT_DATABASE\s*=\s*\[[^\]]*\],", string.Empty);
            parameter.AddEntry(rule);
            return parameter;
        }

        internal static SyncRule CreateDatabaseRule(string host, string appPath, string scope, bool asUrl)
        {
            if (string.IsNullOrEmpty(scope))
            {
                scope = StringFormatter.Format("{0}|{1}|{2}", new object[] { "dbFullSql", "dbMySql", "dbSqlite" });
            }
            string match = null;
            if (asUrl)
            {
                if (!string.IsNullOrEmpty(appPath))
                {
                    match = StringFormatter.Format("http://{0}:?[0-9]*/{1}", new object[] { host, appPath });
                }
                else
                {
                    match = StringFormatter.Format("http://{0}:?[0-9]*", new object[] { host });
                }
            }
            else
            {
                match = host;
            }
            return new SyncRule(Phase.TextFile, scope, match, string.Empty);
        }

        /// <summary>
        /// Swaps a store folder at the start of rootedPath for a token, trying AppDataFolder, then
        /// RelativePath, then ContentFolder; the first folder that prefixes the path wins. The
        /// folder is regex-escaped so its characters match literally, and Regex.Replace rewrites
        /// every case-insensitive occurrence, not just the leading one.
        /// </summary>
        internal static string ReplaceAppPathsWithTokens(string rootedPath, ParameterStore store)
        {
            if (!string.IsNullOrEmpty(rootedPath))
            {
                if (!string.IsNullOrEmpty(store.AppDataFolder) && rootedPath.StartsWith(store.AppDataFolder, StringComparison.OrdinalIgnoreCase))
                {
                    return Regex.Replace(rootedPath, Regex.Escape(store.AppDataFolder), "|AppData|", RegexOptions.IgnoreCase);
                }
                if (!string.IsNullOrEmpty(store.RelativePath) && rootedPath.StartsWith(store.RelativePath, StringComparison.OrdinalIgnoreCase))
                {
                    return Regex.Replace(rootedPath, Regex.Escape(store.RelativePath), "|AppPath|", RegexOptions.IgnoreCase);
                }
                if (!string.IsNullOrEmpty(store.ContentFolder) && rootedPath.StartsWith(store.ContentFolder, StringComparison.OrdinalIgnoreCase))
                {
                    return Regex.Replace(rootedPath, Regex.Escape(store.ContentFolder), "|AppName|", RegexOptions.IgnoreCase);
                }
            }
            return rootedPath;
        }

        /// <summary>
        /// Case-insensitive prefix swap with no separator added: "|AppPath|\bin" with match
        /// "|apppath|" and replace "C:\site" gives "C:\site\bin".
        /// </summary>
        internal static string ReplacePrefix(string original, string match, string replace)
        {
            if (original.StartsWith(match, StringComparison.OrdinalIgnoreCase))
            {
                string str = original.Substring(match.Length);
                return (replace + str);
            }
            return original;
        }

        /// <summary>
        /// Like ReplacePrefix, but also accepts match after one or two leading backslashes and
        /// keeps them. With match "server1\share" and replace "server2\share",
        /// "\\server1\share\a.txt" becomes "\\server2\share\a.txt".
        /// </summary>
        internal static string ReplaceLeadingPath(string toFix, string match, string replace)
        {
            if (toFix.StartsWith(match, StringComparison.OrdinalIgnoreCase))
            {
                string str = toFix.Substring(match.Length);
                return (replace + str);
            }
            if (toFix.StartsWith(@"\" + match, StringComparison.OrdinalIgnoreCase))
            {
                string str2 = toFix.Substring(match.Length + @"\".Length);
                return (@"\" + replace + str2);
            }
            if (toFix.StartsWith(@"\\" + match, StringComparison.OrdinalIgnoreCase))
            {
                string str3 = toFix.Substring(match.Length + @"\\".Length);
                return (@"\\" + replace + str3);
            }
            return toFix;
        }

        /// <summary>
        /// Turns a path or connection string written relative to store.RelativePath into one rooted
        /// at store.RootPath. A relative path is rewritten directly. For a connection string, the
        /// SqlCe Data Source is tried before AttachDBFilename, the reverse of
        /// ResolveDataDirectoryConnection's order. Anything else is returned unchanged.
        /// </summary>
        internal static string ReplaceAppPathPrefix(string rootedPath, ParameterStore store)
        {
            if (!string.IsNullOrEmpty(rootedPath))
            {
                if (!PathUtilities.PathHelper.IsFullyQualified(rootedPath) && rootedPath.StartsWith(store.RelativePath, StringComparison.OrdinalIgnoreCase))
                {
                    return ReplacePrefix(rootedPath, store.RelativePath, store.RootPath);
                }
                if (SqlDatabaseProvider.HasDataSource(rootedPath))
                {
                    SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder(rootedPath);
                    if (SqlDatabaseProvider.IsSqlCeFile(rootedPath) && !string.IsNullOrEmpty(builder.DataSource))
                    {
                        builder.DataSource = ReplacePrefix(builder.DataSource, store.RelativePath, store.RootPath);
                        return builder.ConnectionString;
                    }
                    if (!string.IsNullOrEmpty(builder.AttachDBFilename))
                    {
                        builder.AttachDBFilename = ReplacePrefix(builder.AttachDBFilename, store.RelativePath, store.RootPath);
                        return builder.ConnectionString;
                    }
                }
            }
            return rootedPath;
        }

        /// <summary>
        /// Expands a single leading token to the store folder it stands for; a token elsewhere in
        /// the path is left in place.
        /// </summary>
        internal static string ExpandAppToken(string rootedPath, ParameterStore store)
        {
            if (rootedPath.StartsWith(@"|AppPath|", StringComparison.OrdinalIgnoreCase))
            {
                return ReplacePrefix(rootedPath, @"|AppPath|", store.RelativePath);
            }
            if (rootedPath.StartsWith(@"|AppName|", StringComparison.OrdinalIgnoreCase))
            {
                return ReplacePrefix(rootedPath, @"|AppName|", store.ContentFolder);
            }
            if (rootedPath.StartsWith(@"|AppData|", StringComparison.OrdinalIgnoreCase))
            {
                return ReplacePrefix(rootedPath, @"|AppData|", store.AppDataFolder);
            }
            return rootedPath;
        }

        /// <summary>
        /// Store folders are escaped before being compared with each rule's Match prefix. Each rule
        /// whose Match starts with one is replaced in result by a new rule with the same kind,
        /// scope and tags, with the token in place of the prefix; AppData is tried before AppPath
        /// and AppName. The loop reads parameterToFix.Entries and edits only result.
        /// </summary>
        internal static SyncParameter TokenizeAppPaths(SyncParameter parameterToFix, ParameterStore store)
        {
            string dirPath = RegexHelper.EscapeSafe(store.RelativePath);
            string name = RegexHelper.EscapeSafe(store.ContentFolder);
            string appDataPath = RegexHelper.EscapeSafe(store.AppDataFolder);
            SyncParameter result = new SyncParameter(parameterToFix);
            foreach (SyncRule rule in parameterToFix.Entries)
            {
                string str4 = string.Empty;
                if (!string.IsNullOrEmpty(appDataPath) && rule.Match.StartsWith(appDataPath, StringComparison.OrdinalIgnoreCase))
                {
                    str4 = ReplacePrefix(rule.Match, appDataPath, @"|AppData|");
                }
                else if (!string.IsNullOrEmpty(dirPath) && rule.Match.StartsWith(dirPath, StringComparison.OrdinalIgnoreCase))
                {
                    str4 = ReplacePrefix(rule.Match, dirPath, @"|AppPath|");
                }
                else if (!string.IsNullOrEmpty(name) && rule.Match.StartsWith(name, StringComparison.OrdinalIgnoreCase))
                {
                    str4 = ReplacePrefix(rule.Match, name, @"|AppName|");
                }
                if (!string.IsNullOrEmpty(str4))
                {
                    result.RemoveEntry(rule);
                    SyncRule item = new SyncRule(rule.Kind, rule.Scope, str4, rule.Tags);
                    result.AddEntry(item);
                }
            }
            return result;
        }

        /// <summary>
        /// Cuts the path down to the part from its first \APP_DATA or /APP_DATA segment, in any
        /// case, up to a newline. That part is trimmed of PathSeparators.SlashChars and joined to
        /// store.RelativePath; "C:\sites\shop\App_Data\db.mdf" contributes "\App_Data\db.mdf"
        /// before trimming. A path with no such segment is joined whole. If anything throws, the
        /// input is returned regex-escaped instead.
        /// </summary>
        internal static string ResolveAppDataPath(string toFix, ParameterStore store)
        {
            if (string.IsNullOrEmpty(toFix))
            {
                return toFix;
            }
            string pattern = @"((\\|/)APP_DATA[^\n]*)";
            try
            {
                string input = toFix;
                if (Regex.IsMatch(input, pattern, RegexOptions.IgnoreCase))
                {
                    input = Regex.Match(input, pattern, RegexOptions.IgnoreCase).Groups[1].Value;
                }
                return PathUtilities.PathHelper.CombinePaths(store.RelativePath, input.Trim(PathSeparators.SlashChars));
            }
            catch
            {
            }
            return RegexHelper.EscapeSafe(toFix);
        }

        /// <summary>
        /// Returns AttachDBFilename when set, else Data Source when onlyDataSource is true;
        /// otherwise the input comes back unchanged, as does text the builder rejects, such as a
        /// bare file path.
        /// </summary>
        internal static string GetDatabaseFilePath(string fileName, bool onlyDataSource)
        {
            SqlConnectionStringBuilder builder;
            try
            {
                builder = new SqlConnectionStringBuilder(fileName);
                if (!string.IsNullOrEmpty(builder.AttachDBFilename))
                {
                    return builder.AttachDBFilename;
                }
                if (onlyDataSource)
                {
                    return builder.DataSource;
                }
            }
            catch (Exception)
            {
            }
            return fileName;
        }

        /// <summary>
        /// Inverse of TokenizeAppPaths: a leading |AppPath|, |AppName| or |AppData| token in a
        /// rule's Match becomes the regex-escaped store folder, so the rebuilt rule matches that
        /// folder literally. Rules without a token stay as they are.
        /// </summary>
        internal static SyncParameter ExpandAppTokens(SyncParameter parameterToFix, ParameterStore store)
        {
            string dirPath = RegexHelper.EscapeSafe(store.RelativePath);
            string name = RegexHelper.EscapeSafe(store.ContentFolder);
            string appDataPath = RegexHelper.EscapeSafe(store.AppDataFolder);
            SyncParameter result = new SyncParameter(parameterToFix);
            foreach (SyncRule rule in parameterToFix.Entries)
            {
                string str4 = string.Empty;
                if (rule.Match.StartsWith(@"|AppPath|", StringComparison.OrdinalIgnoreCase))
                {
                    str4 = ReplacePrefix(rule.Match, @"|AppPath|", dirPath);
                }
                else if (rule.Match.StartsWith(@"|AppName|", StringComparison.OrdinalIgnoreCase))
                {
                    str4 = ReplacePrefix(rule.Match, @"|AppName|", name);
                }
                else if (rule.Match.StartsWith(@"|AppData|", StringComparison.OrdinalIgnoreCase))
                {
                    str4 = ReplacePrefix(rule.Match, @"|AppData|", appDataPath);
                }
                if (!string.IsNullOrEmpty(str4))
                {
                    result.RemoveEntry(rule);
                    SyncRule item = new SyncRule(rule.Kind, rule.Scope, str4, rule.Tags);
                    result.AddEntry(item);
                }
            }
            return result;
        }

        /// <summary>
        /// Text before the first '/', or the whole string when there is no '/' or it starts with
        /// one; "site/app/page" gives "site".
        /// </summary>
        internal static string GetFirstSegment(string existingHost)
        {
            int num = existingHost.IndexOf('/');
            if (num > 0)
            {
                existingHost = existingHost.Substring(0, num);
            }
            return existingHost;
        }

        /// <summary>
        /// Text after the last '/', or empty when no '/' appears past the first character;
        /// "site/app/page" gives "page" and "/page" gives "".
        /// </summary>
        internal static string GetLastSegment(string existingHost)
        {
            int length = existingHost.LastIndexOf('/');
            if (length > 0)
            {
                return existingHost.Substring(length + 1);
            }
            return string.Empty;
        }

        /// <summary>
        /// Expands deployment variables first, through AppPoolManager.ReplaceVariables with a
        /// context built from default options that carry machineName as ConfigurationPath and
        /// applicationPath as WebServerDirectory. It then expands %NAME% environment variables;
        /// undefined ones are left as written.
        /// </summary>
        internal static string ExpandPathTemplate(string varString, string machineName, string applicationPath)
        {
            DeploymentOptions options = new DeploymentOptions();
            options.ExtraParameters.ConfigurationPath = machineName;
            options.ExtraParameters.WebServerDirectory = applicationPath;
            string result;
            using (ExpansionContext expansionContext = new ExpansionContext(options, null))
            {
                result = Environment.ExpandEnvironmentVariables(AppPoolManager.ReplaceVariables(varString, expansionContext).Value);
            }
            return result;
        }

        /// <summary>
        /// Parses a TimeoutLimit name ignoring case; Enum.Parse also accepts numeric text. Null,
        /// empty or unknown names give default(TimeoutLimit), numeric zero.
        /// </summary>
        internal static TimeoutLimit ParseProviderKindOrDefault(string value)
        {
            if (!string.IsNullOrEmpty(value))
            {
                try
                {
                    return (TimeoutLimit)Enum.Parse(typeof(TimeoutLimit), value, true);
                }
                catch (ArgumentException)
                {
                }
            }
            return default(TimeoutLimit);
        }

        /// <summary>
        /// Encrypts the UTF-16 bytes of value with DPAPI under the current user's key and returns
        /// Base64; only the same user can recover it through UnprotectString. Null passes through.
        /// </summary>
        internal static string ProtectString(string value)
        {
            if (value != null)
            {
                byte[] protectedBytes = ProtectedData.Protect(Encoding.Unicode.GetBytes(value), null, DataProtectionScope.CurrentUser);
                if (protectedBytes != null)
                {
                    value = Convert.ToBase64String(protectedBytes);
                }
            }
            return value;
        }

        /// <summary>
        /// Reverses ProtectString. Text that is not Base64, or that DPAPI cannot decrypt, such as
        /// plain text or data protected for another user, is returned unchanged; any other failure
        /// becomes a DeploymentException. Null and empty pass through.
        /// </summary>
        internal static string UnprotectString(string value)
        {
            if (!string.IsNullOrEmpty(value))
            {
                try
                {
                    byte[] plainBytes = ProtectedData.Unprotect(Convert.FromBase64String(value), null, DataProtectionScope.CurrentUser);
                    if (plainBytes != null)
                    {
                        value = Encoding.Unicode.GetString(plainBytes);
                    }
                }
                catch (Exception exception)
                {
                    if (!(exception is CryptographicException) && !(exception is FormatException))
                    {
                        throw new Microsoft.Web.Deployment.DeploymentException(StringResources.DataDecryptionFailed, exception);
                    }
                }
            }
            return value;
        }

        /// <summary>
        /// The tags of a connection-string parameter of the provider (Sql, MySql), hidden when
        /// asked.
        /// </summary>
        internal static string GetProviderTags(TimeoutLimit provider, bool hidden)
        {
            string tags = string.Empty;
            if (provider == TimeoutLimit.DbFullSql)
            {
                tags = "Sql,SqlConnectionString";
            }
            else if (provider == TimeoutLimit.DbMySql)
            {
                tags = "MySql,MySqlConnectionString";
            }
            // DbFullSql with hidden set gives "Sql,SqlConnectionString,Hidden"; any other provider
            // gives "Hidden" or an empty string.
            if (hidden)
            {
                tags = tags.Length == 0 ? "Hidden" : tags + ",Hidden";
            }
            return tags;
        }

        /// <summary>
        /// The file a pattern names literally (its regular expression unescaped, without anchors),
        /// when that file exists.
        /// </summary>
        internal static bool TryResolveFilePath(string pattern, out string filePath)
        {
            // filePath is set even when the file is missing; a null or empty pattern gives an
            // empty path, for which File.Exists is false. Every leading '^' and trailing '$' is
            // removed.
            filePath = string.IsNullOrEmpty(pattern) ? string.Empty : RegexHelper.UnescapePattern(pattern).TrimStart('^').TrimEnd('$');
            return File.Exists(filePath);
        }
    }
}
