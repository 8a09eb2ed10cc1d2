/*
 * Builds a trace message that lists each provider entry of an XmlConfigProvider manifest, one line
 * per entry with its kind and path. It masks database paths and forwards the message as an
 * informational trace event.
 */
namespace Deployment.Logging
{
    internal static class ConnectionStringLogger
    {
        /// <summary>
        /// Writes the providers of a manifest to the trace only when tracing is active and the
        /// provider is an XmlConfigProvider.
        /// </summary>
        public static void LogConnectionStrings(string manifestName, acp.ProviderBase provider)
        {
            // When tracing is off, all string building is skipped.
            if (DeploymentTracing.TraceForwarder.IsActive)
            {
                // Any other provider type, and null, ends the call without writing anything.
                var configProvider = provider as ks.XmlConfigProvider;
                if (configProvider == default)
                {
                    return;
                }

                if (manifestName == null)
                {
                    manifestName = string.Empty;
                }

                var message = new System.Text.StringBuilder();
                // The header line names the manifest; a null name is written as empty text.
                message.AppendFormat(System.Globalization.CultureInfo.InvariantCulture, Deployment.Resources.StringResources.ManifestProviderListEtwEvent, manifestName);
                message.AppendLine();
                if (configProvider != null)
                {
                    foreach (var entry in configProvider.Entries)
                    {
                        // An entry whose properties throw ArgumentException or
                        // NotSupportedException is left out of the list, and the loop continues
                        // with the next entry.
                        try
                        {
                            string path = entry.Provider.Path;
                            if (path == null)
                            {
                                path = string.Empty;
                            }

                            string displayedPath = path;
                            // Database provider paths are connection strings, which may hold
                            // credentials, so they are replaced with a fixed text.
                            if (ip.DeploymentProviderRegistry.IsDatabaseProvider(entry.Provider.ProviderKind.Name))
                            {
                                displayedPath = "hidden connection string";
                            }

                            message.AppendFormat(System.Globalization.CultureInfo.InvariantCulture, Deployment.Resources.StringResources.ManifestProviderDetail, entry.Provider.ProviderKind.Name, displayedPath);
                            message.AppendLine();
                        }
                        catch (System.ArgumentException)
                        {
                        }
                        catch (System.NotSupportedException)
                        {
                        }
                    }

                    // A blank line ends the list.
                    message.AppendLine();
                }

                if (message.Length > 0)
                {
                    DeploymentTracing.TraceForwarder.WriteInfo(message.ToString(), string.Empty, string.Empty);
                }
            }
        }
    }
}
