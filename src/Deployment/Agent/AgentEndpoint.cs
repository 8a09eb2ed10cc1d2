/*
 * Holds the connection and path details of a remote agent endpoint. Setting ServerUrl classifies
 * the text as an http or https URL, a UNC-style host, or a bare host, and derives AgentServiceUrl
 * from it. HostName and Port are parsed from ServerUrl on every read, and MapToUncPath uses
 * HostName to turn drive paths into administrative share paths. Local and remote paths are set
 * directly or resolved together from a credential store target through SourcePath, and whichever
 * is set last fixes the resolved values.
 */
namespace Deployment.Agent
{
    internal class AgentEndpoint
    {
        private string serverUrl;

        private string localPath;

        private string remotePath;

        private string sourcePath;

        private string resolvedLocalPath;

        private string resolvedRemotePath;

        private string agentServiceUrl;

        private bool allowRemote;

        public string ServerUrl
        {
            get
            {
                return serverUrl;
            }
            set
            {
                // Null, empty or whitespace-only input clears both URLs.
                if (value == null || string.IsNullOrEmpty(value.Trim()))
                {
                    serverUrl = null;
                    agentServiceUrl = null;
                }
                else if (value.StartsWith("http:", System.StringComparison.OrdinalIgnoreCase) || value.StartsWith("https:", System.StringComparison.OrdinalIgnoreCase))
                {
                    // A full URL is kept as is and also used as the agent service URL.
                    serverUrl = value;
                    agentServiceUrl = value;
                }
                else if (value.StartsWith("\\\\", System.StringComparison.Ordinal))
                {
                    // The leading double backslash is stripped, so "\\srv" stores "srv", and no
                    // service URL is derived.
                    serverUrl = value.Substring(2);
                    agentServiceUrl = null;
                }
                else
                {
                    // A bare host is kept as is, and the service URL is built over http from it
                    // plus a fixed service path.
                    serverUrl = value;
                    agentServiceUrl = "http://" + value + "/DORVODEXAGENTSERVICE";
                }
            }
        }

        // Either NETBIOS/DNS or the IP address
        public string HostName
        {
            get
            {
                string host = ServerUrl;
                if (!string.IsNullOrEmpty(host))
                {
                    // An http or https prefix is removed, then everything from the first slash, so
                    // only host and port remain for the colon split below.
                    var match = System.Text.RegularExpressions.Regex.Match(host, "^https?://", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                    if (match.Success)
                    {
                        host = host.Remove(0, match.Value.Length);
                        int slash = host.IndexOf('/');
                        if (slash >= 0)
                        {
                            host = host.Substring(0, slash);
                        }
                    }

                    // Anything after the first colon is dropped, for example "srv:8080" gives
                    // "srv".
                    string[] parts = host.Split(':');
                    if (parts.Length > 1)
                    {
                        return parts[0];
                    }
                }

                // A value with no colon, such as a UNC host stored without its slashes, comes back
                // unchanged.
                return host;
            }
        }

        // Gets the port on which the remote web service is running.
        public string Port
        {
            // Falls back to "80" when no port can be found, including for a bare host name, which
            // is not an absolute URI.
            get
            {
                System.Uri uri = null;
                string[] parts;
                if (!string.IsNullOrEmpty(ServerUrl) && System.Uri.TryCreate(ServerUrl, System.UriKind.Absolute, out uri))
                {
                    // For http and https, the Uri's port is used; the Uri class fills in the
                    // scheme default (80 or 443) when no port is written.
                    if (uri.AbsoluteUri.StartsWith("http://", System.StringComparison.OrdinalIgnoreCase) || uri.AbsoluteUri.StartsWith("https://", System.StringComparison.OrdinalIgnoreCase))
                    {
                        int port = uri.Port;
                        return port.ToString(System.Globalization.CultureInfo.InvariantCulture);
                    }

                    // Other absolute URIs return the second colon-separated piece of their text.
                    parts = uri.AbsoluteUri.Split(':');
                    if (parts.Length > 1)
                    {
                        return parts[1];
                    }
                }

                return "80";
            }
        }

        public string LocalPath
        {
            get
            {
                return localPath;
            }
            set
            {
                // Setting the path directly also replaces the resolved path, overwriting any value
                // that SourcePath read from the credential store.
                localPath = value;
                resolvedLocalPath = value;
            }
        }

        /// <summary>
        /// Like LocalPath, setting this also overwrites the resolved remote path.
        /// </summary>
        public string RemotePath
        {
            get
            {
                return remotePath;
            }
            set
            {
                remotePath = value;
                resolvedRemotePath = value;
            }
        }

        public string SourcePath
        {
            get
            {
                return sourcePath;
            }
            set
            {
                try
                {
                    // Stored before the lookup, so it keeps the new value even when the lookup
                    // throws.
                    sourcePath = value;
                    // Fills both resolved paths from the credential store entry. A missing entry
                    // is reported as a DeploymentException.
                    rv.CredentialStore.ReadTarget( sourcePath, out resolvedLocalPath, out resolvedRemotePath);
                }
                catch (System.ComponentModel.Win32Exception ex)
                {
                    // The new exception names the requested target and keeps the Win32 error as
                    // its inner exception.
                    throw new Microsoft.Web.Deployment.DeploymentException(ex, Deployment.Resources.StringResources.CredentialTargetNotFoundInCredentialStore, new object[] {value});
                }
            }
        }

        /// <summary>
        /// Holds the value from whichever of LocalPath or SourcePath was set last.
        /// </summary>
        internal string ResolvedLocalPath
        {
            get
            {
                return resolvedLocalPath;
            }
        }

        internal string ResolvedRemotePath
        {
            get
            {
                return resolvedRemotePath;
            }
        }

        /// <summary>
        /// Set only by the ServerUrl setter; null for UNC-style and blank inputs.
        /// </summary>
        public string AgentServiceUrl
        {
            get
            {
                return agentServiceUrl;
            }
        }

        public bool AllowRemote
        {
            get
            {
                return allowRemote;
            }
            set
            {
                allowRemote = value;
            }
        }

        public string MapToUncPath(string path)
        {
            string host = HostName;
            // With no server set there is no host to map to.
            if (string.IsNullOrEmpty(host))
            {
                return path;
            }

            // A drive path becomes an administrative share, for example "C:\site" on host "srv"
            // gives "\\srv\C$\site". Other paths are returned unchanged.
            if (path != null && path.Length > 1 && System.Char.IsLetter(path[0]) && path[1] == ':')
            {
                var builder = new System.Text.StringBuilder();
                builder.Append("\\\\");
                builder.Append(host);
                builder.Append("\\");
                builder.Append(path[0]);
                builder.Append("$");
                // Keeps everything after the drive colon, so a bare "C:" on host "srv" maps to
                // "\\srv\C$".
                builder.Append(path.Substring(2));
                return builder.ToString();
            }

            return path;
        }
    }
}
