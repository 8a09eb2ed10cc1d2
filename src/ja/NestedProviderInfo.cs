using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using Constants.DorvoDexProtocol;
using Deployment.Resources;
using Deployment.Session;
using Keys;
using Providers4;

namespace ja
{
    /// <summary>
    /// The object of a provider on the remote agent a computerName names, reached over HTTP. As a
    /// source, the agent writes its object into a package stream (GetPackage), which is read here
    /// entry by entry; as a destination, the source is written into the body of a Sync request and
    /// the agent's results are read back from its answer.
    /// </summary>
    internal class NestedProviderInfo : acp.ProviderBase
    {
        private readonly string _path;
        private HttpWebResponse _packageResponse;
        private PackageReaders.PackageStreamReader _packageReader;
        private Packages2.PackageEntry _packageEntry;

        internal NestedProviderInfo(ProviderInfo info, DeploymentContext context)
            : this(info, context, null)
        {
        }

        internal NestedProviderInfo(ProviderInfo info, DeploymentContext context, string path)
            : base(info, context)
        {
            _path = path;
        }

        /// <summary>
        /// The kind of the agent's object, as its package stream names it.
        /// </summary>
        public override string ProviderName
        {
            get { return PackageEntry.ProviderName; }
        }

        public override IEnumerable<acp.ProviderBase> GetChildProviders()
        {
            return PackageEntry.GetChildProviders();
        }

        public override void GetAttributes(aab.AttributeWriter writer)
        {
            PackageEntry.GetAttributes(writer);
        }

        /// <summary>
        /// The SDK and engine versions of the agent (the newest and oldest versions it speaks).
        /// </summary>
        internal void GetVersion(out Version sdkVersion, out Version engineVersion)
        {
            using (HttpWebResponse response = Send(CreateRequest("HEAD", null), null))
            {
                sdkVersion = new Version(response.Headers[DorvoDexProtocolNames.VersionMaxKey]);
                engineVersion = new Version(response.Headers[DorvoDexProtocolNames.VersionMinKey]);
            }
        }

        /// <summary>
        /// Asks the agent whether it has the provider and lets the caller read it (at the path, when
        /// one is given).
        /// </summary>
        internal bool CanProviderApply(string providerName, string nextPropertyName)
        {
            HttpWebRequest request = CreateRequest("HEAD", "Probe");
            request.Headers[DorvoDexProtocolNames.ProviderNameKey] = providerName;
            if (!string.IsNullOrEmpty(nextPropertyName))
            {
                request.Headers[DorvoDexProtocolNames.ProviderPathKey] = nextPropertyName;
            }
            using (HttpWebResponse response = Send(request, null))
            {
                return string.Equals(response.Headers["Probe"], bool.TrueString, StringComparison.OrdinalIgnoreCase);
            }
        }

        /// <summary>
        /// The root entry of the package stream the agent writes its object into, fetched on first
        /// use.
        /// </summary>
        internal Packages2.PackageEntry PackageEntry
        {
            get
            {
                if (_packageEntry == null)
                {
                    HttpWebRequest request = CreateRequest("POST", "GetPackage");
                    AddProviderHeaders(request);
                    request.Headers[DorvoDexProtocolNames.PrefetchPayloadKey] = "1";
                    _packageResponse = Send(request, body => new SerializedIndex.ObjectIndex().WriteIndex(body));
                    _packageReader = new PackageReaders.PackageStreamReader(_packageResponse.GetResponseStream(), Context);
                    _packageEntry = _packageReader.CreateObjectEntry();
                }
                return _packageEntry;
            }
        }

        /// <summary>
        /// Syncs the agent's object from the source: the source goes to the agent as the body of a
        /// Sync request, the agent's traces come back to this object's context, and the agent's
        /// change summary is returned. Passes are repeated, with the content the agent found
        /// missing, while the agent reports objects incomplete.
        /// </summary>
        internal SyncReporting.SyncResults SyncFrom(fy.SyncItem source, Deployment.Sync.SyncRuleSet ruleSet)
        {
            string requestId = Guid.NewGuid().ToString();
            OffsetTables.IntLongMap lengthMap = null;
            for (int pass = 0; ; pass++)
            {
                HttpWebRequest request = CreateRequest("POST", "Sync");
                AddProviderHeaders(request);
                request.Headers[DorvoDexProtocolNames.RequestIdKey] = requestId;
                request.Headers[DorvoDexProtocolNames.PassIdKey] = pass.ToString(CultureInfo.InvariantCulture);
                request.Headers[DorvoDexProtocolNames.SyncOptionsKey] = Streams.StreamHelper.FormatObject(ruleSet);
                OffsetTables.IntLongMap sentLengths = lengthMap;
                OffsetTables.IntLongMap payloadTable = new OffsetTables.IntLongMap();
                using (HttpWebResponse response = Send(request, body =>
                {
                    using (Sync2.DeploymentStreamWriter writer = new Sync2.DeploymentStreamWriter(body, sentLengths, new SerializedIndex.ObjectIndex(), null, false, DateTime.Now, true, false, null))
                    {
                        writer.WriteItem(source, true);
                    }
                }))
                {
                    SyncEngine.SyncContext syncContext = new SyncEngine.SyncContext(ruleSet, payloadTable, new SerializedIndex.ObjectIndex());
                    using (Stream results = response.GetResponseStream())
                    {
                        Deployment.Connections.TraceConnection.ReadResults(results, Context, syncContext);
                    }
                    SyncReporting.SyncResults summary = (SyncReporting.SyncResults)Streams.StreamHelper.ReadValue(response.Headers[DorvoDexProtocolNames.ChangeSummaryKey]);
                    if (payloadTable.Count == 0 || pass + 1 >= Context.Options.RetryAttempts)
                    {
                        return summary;
                    }
                }
                lengthMap = payloadTable;
            }
        }

        public override void Dispose()
        {
            if (_packageReader != null)
            {
                _packageReader.Dispose();
                _packageReader = null;
            }
            if (_packageResponse != null)
            {
                _packageResponse.Close();
                _packageResponse = null;
            }
        }

        private void AddProviderHeaders(HttpWebRequest request)
        {
            request.Headers[DorvoDexProtocolNames.BaseOptionsKey] = Streams.StreamHelper.FormatObject(Context.Options);
            request.Headers[DorvoDexProtocolNames.ProviderOptionsKey] = Streams.StreamHelper.FormatObject(Info.Native);
        }

        /// <summary>
        /// A request to the agent's address, with the protocol's version (this program's newest and
        /// oldest), the method and the credentials of the options: Basic authentication sends the
        /// user and password in the request itself, any other type answers the agent's challenge.
        /// </summary>
        private HttpWebRequest CreateRequest(string verb, string method)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(Context.Destination.AgentServiceUrl);
            request.Method = verb;
            request.Headers[DorvoDexProtocolNames.VersionHeader] = Installation.InstallPaths.ProductVersion + "," + Installation.InstallPaths.MinimumVersion;
            if (method != null)
            {
                request.Headers[DorvoDexProtocolNames.MethodKey] = method;
            }
            Deployment.Options.DeploymentOptions options = Context.Options;
            if (!string.IsNullOrEmpty(options.UserName))
            {
                if (string.Equals(options.AuthenticationType, "Basic", StringComparison.OrdinalIgnoreCase))
                {
                    string credentials = Convert.ToBase64String(Encoding.UTF8.GetBytes(options.UserName + ":" + options.Password));
                    request.Headers[DorvoDexProtocolNames.AuthorizationHeader] = "Basic " + credentials;
                }
                else
                {
                    request.Credentials = new NetworkCredential(options.UserName, options.Password, options.Domain);
                }
            }
            return request;
        }

        /// <summary>
        /// Sends the request, its body written by writeBody (streamed in chunks), and returns the
        /// agent's answer. An agent that cannot be reached is reported as such; an answer other than
        /// 200 throws the error the agent put into it.
        /// </summary>
        private static HttpWebResponse Send(HttpWebRequest request, Action<Stream> writeBody)
        {
            HttpWebResponse response;
            try
            {
                if (writeBody != null)
                {
                    request.ContentType = DorvoDexProtocolNames.DorvoDexContentType;
                    request.SendChunked = true;
                    request.AllowWriteStreamBuffering = false;
                    using (Stream body = request.GetRequestStream())
                    {
                        writeBody(body);
                    }
                }
                response = (HttpWebResponse)request.GetResponse();
            }
            catch (WebException e)
            {
                response = e.Response as HttpWebResponse;
                if (response == null)
                {
                    throw new Deployment2.DeploymentErrorException(KeyCode.ConnectFailure, e, StringResources.ERROR_DESTINATION_NOT_REACHABLE);
                }
            }
            if (response.StatusCode != HttpStatusCode.OK)
            {
                using (response)
                {
                    throw ReadError(response);
                }
            }
            return response;
        }

        /// <summary>
        /// The error the agent answered with: the exception of its DorvoDex.Exception header, else
        /// the text of DorvoDex.ExceptionMessage (for old clients), else the status.
        /// </summary>
        private static Exception ReadError(HttpWebResponse response)
        {
            string serialized = response.Headers[DorvoDexProtocolNames.ExceptionKey];
            if (!string.IsNullOrEmpty(serialized))
            {
                Exception error = Streams.StreamHelper.ReadValue(serialized) as Exception;
                if (error != null)
                {
                    return error;
                }
            }
            string message = response.Headers[DorvoDexProtocolNames.ExceptionMessageKey];
            if (!string.IsNullOrEmpty(message))
            {
                message = Encoding.UTF8.GetString(Convert.FromBase64String(message));
            }
            else
            {
                message = ((int)response.StatusCode).ToString(CultureInfo.InvariantCulture) + " " + response.StatusDescription;
            }
            return new Deployment2.DeploymentErrorException(KeyCode.ErrorRemote, message);
        }
    }
}
