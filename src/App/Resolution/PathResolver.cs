/*
 * Wraps one sync parameter rule, with the path and line it came from and a target location, and
 * applies it to items or locations. TryProcess and TryResolvePath each try the rule, and on
 * success they trace a resolved event and set a shared applied flag. FinishIfNotHandled, called
 * after them, traces an unresolved event if neither ever succeeded. The static factories build
 * lists of resolvers, optionally sorted.
 */
using System;
using System.Collections.Generic;
using adf;
using App.Messages;
using App.Regex;
using Deployment.Session;
using Deployment.SyncParameters;
using fy;
using ip;
using pa;
using Phases;
using rk;
using SyncEngine;
using SyncRules;

namespace App.Resolution
{
    internal partial class PathResolver
    {
        private readonly string _path;
        private readonly int _lineNumber;
        private readonly SyncRule _originalFilter;
        /// <summary>
        /// Set only on success in TryProcess or TryResolvePath and never cleared, so a single
        /// successful application is enough to stop FinishIfNotHandled from reporting the rule as
        /// unresolved.
        /// </summary>
        private bool _isApplied;
        private readonly string _locationFilter;

        public static List<PathResolver> CreateList(IEnumerable<SyncParameter> rules)
        {
            return CreateFilters(rules, false);
        }

        /// <summary>
        /// Same as CreateList but asks the shared builder to sort the result.
        /// </summary>
        public static List<PathResolver> CreateSortedList(IEnumerable<SyncParameter> rules)
        {
            return CreateFilters(rules, true);
        }

        private static int CompareFilters(PathResolver f1, PathResolver f2)
        {
            SyncRule fb = f1.OriginalFilter;
            SyncRule fa = f2.OriginalFilter;
            if (fa.Kind != fb.Kind)
            {
                return (int)fa.Kind - (int)fb.Kind;
            }

            if ((fa.Kind == Phase.TextFilePosition) && (fb.Kind == Phase.TextFilePosition))
            {
                if (fa.LineNumber == fb.LineNumber)
                {
                    return fa.ColumnNumber - fb.ColumnNumber;
                }
                if (fa.LineNumber > fb.LineNumber)
                {
                    return 1;
                }
                return -1;
            }

            return 0;
        }

        private PathResolver(string path, int lineNumber, SyncRule originalFilter, string locationFilter)
        {
            _path = path;
            _lineNumber = lineNumber;
            _originalFilter = originalFilter;
            _locationFilter = locationFilter;
        }

        public bool TryProcess(SyncContext context, SyncItem foundLI, out SyncItem newLi)
        {
            String hrefInValue;
            String hrefOutValue;
            // The rule decides the outcome and may also report href values through the two out
            // parameters, whether or not it succeeds.
            var result = OriginalFilter.ApplyTo(context, foundLI, LocationFilter, out newLi, out hrefInValue, out hrefOutValue);
            if (result)
            {
                context.DestinationObject.Context.Trace(new ResolvedPathEvent(Path, LineNumber, foundLI.ProviderPath));
                _isApplied = true;
            }
            // Each non-empty href value is traced separately, whether or not the rule applied.
            if (!string.IsNullOrEmpty(hrefInValue))
            {
                context.DestinationObject.Context.Trace(new ProviderMessage(Path, LineNumber, foundLI.ProviderPath, hrefInValue));
            }
            if (!string.IsNullOrEmpty(hrefOutValue))
            {
                context.DestinationObject.Context.Trace(new ProviderMessage(Path, LineNumber, foundLI.ProviderPath, hrefOutValue));
            }
            return result;
        }

        /// <summary>
        /// Returns LocationFilter as the new location when the rule is a ProviderPath entry whose
        /// scope matches the object's kind (sourceLocation) and whose Match pattern is absent or
        /// matches its path; otherwise null and false.
        /// </summary>
        public bool TryResolvePath(DeploymentContext context, string sourceLocation, string azureFilterLocation, out string newLocation)
        {
            newLocation = null;
            // Only provider-path rules can redirect a location, and every other kind fails at once
            // with newLocation null.
            if (OriginalFilter.Kind != Phase.ProviderPath)
            {
                return false;
            }
            if (OriginalFilter.IsScopeMatch(sourceLocation))
            {
                bool match = false;

                if (OriginalFilter.Match == null)
                {
                    // no conditions to match so we just get a match
                    match = true;
                }
                else
                {
                    if (RegexHelper.IsMatchSafe(azureFilterLocation, OriginalFilter.Match))
                    {
                        match = true;
                    }

                    // For IIS sources whose location is not a UNC path, the match is retried with
                    // all slashes unified in each direction. For "site\app/x" the pattern is tried
                    // against "site/app/x" and "site\app\x".
                    if (!match && DeploymentProviderRegistry.IsIisOperation(sourceLocation) &&
                        !azureFilterLocation.StartsWith(@"\\", StringComparison.OrdinalIgnoreCase))
                    {
                        var forwardSlashes = azureFilterLocation.Replace(@"\", @"/");
                        var backSlashes = azureFilterLocation.Replace("/", @"\");
                        match = RegexHelper.IsMatchSafe(forwardSlashes, OriginalFilter.Match) ||
                                RegexHelper.IsMatchSafe(backSlashes, OriginalFilter.Match);
                    }
                }

                if (match)
                {
                    // Found a match.
                    context.Trace(new ResolvedPathEvent(Path, LineNumber, sourceLocation + "/" + azureFilterLocation));
                    _isApplied = true;
                    newLocation = LocationFilter;
                    return true;
                }
            }

            // Database sources whose path regex failed get a second chance, where the unescaped
            // Match pattern is compared as a connection string against the location.
            if (DeploymentProviderRegistry.IsDatabaseProvider(sourceLocation) && OriginalFilter.IsScopeMatch(sourceLocation))
            {
                if (OriginalFilter.Match == null || ParseHelpers.ConnectionStringMatches(RegexHelper.UnescapePattern(OriginalFilter.Match), azureFilterLocation))
                {
                    context.Trace(new ResolvedPathEvent(Path, LineNumber, sourceLocation + "/" + azureFilterLocation));
                    _isApplied = true;
                    newLocation = LocationFilter;
                    return true;
                }
            }
            newLocation = null;
            return false;
        }

        /// <summary>
        /// Call this after all TryProcess or TryResolvePath attempts, since calling it earlier
        /// would report rules that apply later.
        /// </summary>
        public void FinishIfNotHandled(DeploymentContext context)
        {
            if (!_isApplied)
            {
                context.Trace(new UnresolvedPathEvent(Path, LineNumber));
            }
        }

        private string LocationFilter { get { return _locationFilter; } }

        private SyncRule OriginalFilter { get { return _originalFilter; } }

        private string Path { get { return _path; } }

        private int LineNumber { get { return _lineNumber; } }
    }
}
