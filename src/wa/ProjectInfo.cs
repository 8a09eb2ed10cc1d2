using System;
using System.Collections.Specialized;
using System.IO;
using System.Security.Principal;

namespace wa
{
    /// <summary>
    /// One request to the remote agent as its web host hands it in: the request's method, headers
    /// and body, and the response's status, headers and body. The DorvoDex.* headers the agent
    /// reads are parsed here.
    /// </summary>
    public abstract class ProjectInfo
    {
        public abstract bool HasNoSite { get; }

        public abstract bool RequiresAuthentication { get; }

        public abstract DateTime RequestTimestamp { get; }

        public abstract string RequestMethod { get; }

        public abstract string QueryText { get; }

        protected abstract IPrincipal CurrentUser { get; }

        protected abstract string GetUserNameFromAuthHeader();

        /// <summary>
        /// The header's value, or null when the request lacks it.
        /// </summary>
        public abstract string GetRequestHeader(string headerName);

        public abstract Stream GetRequestStream();

        public abstract void SetResponseStatus(int statusCode, string statusDescription);

        public abstract Stream ResponseStream { get; }

        public abstract void SetResponseHeader(string headerName, string headerValue);

        public abstract NameValueCollection RequestHeaders { get; }

        public abstract string ClientAddress { get; }

        /// <summary>
        /// The id the client gives each sync (header DorvoDex.RequestId); null when absent.
        /// </summary>
        public string RequestId
        {
            get { return GetRequestHeader("DorvoDex.RequestId"); }
        }

        /// <summary>
        /// The id that joins a sync's requests: the trace connection a Background request opens is
        /// found again under it by the Sync request with the same DorvoDex.RequestId.
        /// </summary>
        public string TransferId
        {
            get { return RequestId; }
        }

        /// <summary>
        /// The newest protocol version the client speaks: the first of the comma-separated versions
        /// of the Version header; the agent's own version when the header is absent.
        /// </summary>
        public Version ClientVersion
        {
            get { return ReadVersion(0, Installation.InstallPaths.ProductVersion); }
        }

        /// <summary>
        /// The oldest protocol version the client speaks: the second version of the Version header,
        /// or its only one; the agent's minimum version when the header is absent.
        /// </summary>
        public Version ClientMinVersion
        {
            get { return ReadVersion(1, Installation.InstallPaths.MinimumVersion); }
        }

        private Version ReadVersion(int index, Version defaultVersion)
        {
            string header = GetRequestHeader(Constants.DorvoDexProtocol.DorvoDexProtocolNames.VersionHeader);
            if (string.IsNullOrEmpty(header))
            {
                return defaultVersion;
            }
            string[] versions = header.Split(',');
            return new Version(versions[Math.Min(index, versions.Length - 1)].Trim());
        }

        public bool TryGetRequestHeader(string headerName, out string value)
        {
            value = GetRequestHeader(headerName);
            return value != null;
        }

        /// <summary>
        /// The lines of a log message joined, followed by the request's id.
        /// </summary>
        public string AppendRequestId(string[] lines)
        {
            return string.Join(Environment.NewLine, lines) + Environment.NewLine + "DorvoDex.RequestId: " + RequestId;
        }

        /// <summary>
        /// The user the request is made as: the authenticated user, else the user the Basic
        /// authorization header names.
        /// </summary>
        public string UserName
        {
            get
            {
                IPrincipal user = CurrentUser;
                if (user != null && user.Identity != null && !string.IsNullOrEmpty(user.Identity.Name))
                {
                    return user.Identity.Name;
                }
                return GetUserNameFromAuthHeader();
            }
        }
    }
}
