/*
 * Verbose trace event that explains why a source item and a destination item differ. Message
 * rebuilds its text on every read from BuildDifferenceDetails. That method lists the names of
 * attributes that differ or exist on only one side, and otherwise falls back to a checksum note or
 * a plain "parameters" note.
 */
using System.Diagnostics;
using Deployment.Resources;

namespace SyncErrors
{
    [System.Serializable]
    internal class ProviderDifferenceException : Tracing3.TraceEvent
    {
        private fy.SyncItem source;
        private fy.SyncItem destination;
        private bool syncPluginsPresent;

        internal ProviderDifferenceException(fy.SyncItem destinationManifest, fy.SyncItem sourceManifest, bool sync) : base(TraceLevel.Verbose)
        {
            this.destination = destinationManifest;
            this.source = sourceManifest;
            this.syncPluginsPresent = sync;
        }

        public override string Message
        {
            get
            {
                // Passes true, so the destination's key attribute is left out of the comparison.
                string paramNames = BuildDifferenceDetails(this.source, this.destination, true, this.syncPluginsPresent);
                string srcName = this.source.ProviderPath;
                string destName = this.destination.ProviderPath;
                return an.StringFormatter.Format(StringResources.ObjectsDiffer_Source_Dest, new object[] { this.destination.Name, srcName, destName, paramNames });
            }
        }

        public static string BuildDifferenceDetails(fy.SyncItem sourceManifest, fy.SyncItem destinationManifest, bool includeDestSpecificSyncParams, bool syncPluginsPresent)
        {
            System.Text.StringBuilder error = new System.Text.StringBuilder();
            string srcAppName;
            // When the key attribute is excluded, it is skipped only in the first loop, matched by
            // name ignoring case.
            if(includeDestSpecificSyncParams && destinationManifest.KeyAttribute != null)
            {
                srcAppName = destinationManifest.KeyAttribute.Name;
            }
            else
            {
                srcAppName = string.Empty;
            }

            // For example, destination {size=2, mode=a} against source {size=1, owner=x} gives
            // "size['1','2'],mode,owner".
            foreach(ml.ConfigAttribute lp in destinationManifest.Attributes)
            {
                if(!System.String.Equals(srcAppName, lp.Name, System.StringComparison.OrdinalIgnoreCase))
                {
                    ml.ConfigAttribute srcParam;
                    // An attribute differs when the source lacks it or holds an unequal one. When
                    // the source has it, both values are appended, source first.
                    if(!sourceManifest.Attributes.TryGetValue(lp.Name, out srcParam) || !srcParam.Equals(lp))
                    {
                        if(error.Length > 0)
                        {
                            error.Append(',');
                        }
                        error.Append(lp.Name);
                        if(srcParam != null)
                        {
                            error.Append(an.StringFormatter.FormatInvariant("['{0}','{1}']", new object[] { srcParam.Value.ValueText, lp.Value.ValueText }));
                        }
                    }
                }
            }

            // Params present on the source and not on the destination.
            foreach(ml.ConfigAttribute lp in sourceManifest.Attributes)
            {
                ml.ConfigAttribute destParam;
                if(destinationManifest.Attributes.TryGetValue(lp.Name, out destParam))
                {
                    continue;
                }

                if(error.Length > 0)
                {
                    error.Append(',');
                }
                error.Append(lp.Name);
            }

            // If the error string is empty.
            if(error.Length == 0)
            {
                // With no attribute differences, the checksum is reported only when sync plugins
                // are present, the destination provider is not tg.FallbackProvider and the
                // ContentHash values differ. Otherwise the text is just "parameters".
                if(syncPluginsPresent && destinationManifest.Provider.GetType() != typeof(tg.FallbackProvider) && sourceManifest.Provider.ContentHash != destinationManifest.Provider.ContentHash)
                {
                    error.Append("checksum");
                    error.Append(an.StringFormatter.FormatInvariant("['{0}','{1}']", new object[] { sourceManifest.Provider.ContentHash, destinationManifest.Provider.ContentHash }));
                }
                else
                {
                    error.Append("parameters");
                }
            }
            return error.ToString();
        }
    }
}
