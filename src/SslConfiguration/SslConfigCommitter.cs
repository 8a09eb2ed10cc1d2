/*
 * Applies one http.sys SSL binding through native calls. The constructor stores every binding
 * option and captures the current Windows identity; CommitChanges later impersonates that
 * identity, if one was captured, and runs CommitAll, which sends IP-only bindings with their full
 * option set to HttpSetSslConfiguration and other types, with just port, host name, numeric type,
 * hash and store, to HttpSetSslHostnameConfiguration. Dispose releases the captured identity.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Principal;
using abn;
using Microsoft.Web.Deployment.AxNative;
using mp;
using Phases2;
using Services.CommitOps;

namespace SslConfiguration
{
    /// <summary>
    /// This class implements the SetSsl by http.sys API
    /// </summary>
    internal class SslConfigCommitter : ArchiveSessionBase, IDisposable
    {
        private const int ErrorAlreadyExists = -2147024713;
        private Phase _ipPortType;
        private string _ipPort;
        private string _certHash;
        private string _appId;
        private string _certStoreName;
        private int _revocationFreshnessTime;
        private int _urlRetrievalTimeout;
        private int _flags;
        private string _extendedCachePolicy;
        private string _defaultCertCheck;
        private int _defaultRevocationUrlRetrievalTimeout;
        private string _ctlStoreName;
        private WindowsIdentity _windowsIdentity;
        private string _hostName = string.Empty;

        public SslConfigCommitter(string ipPort, string hostName, Phase type, string hash, string appId, 
            string storeName, int revocationFreshness, int urlRetrievalTimeout, int flags, string extendedCachePolicy, 
            string defaultCertCheck, int defaultRevocationUrlRetrievalTimeout, string ctlStoreName)
        {
            this._hostName = hostName;
            _ipPortType = type;
            _ipPort = ipPort;
            this._certHash = hash;
            this._appId = appId;
            this._certStoreName = storeName;
            this._revocationFreshnessTime = revocationFreshness;
            this._urlRetrievalTimeout = urlRetrievalTimeout;
            this._flags = flags;
            this._extendedCachePolicy = extendedCachePolicy;
            this._defaultCertCheck = defaultCertCheck;
            this._defaultRevocationUrlRetrievalTimeout = defaultRevocationUrlRetrievalTimeout;
            this._ctlStoreName = ctlStoreName;
            // Captured now, so a commit made later or on another thread runs as the identity that
            // built this object.
            this._windowsIdentity = IdentityProvider.GetCurrentIdentity();
        }

        public void CommitChanges(ArchiveOptions context)
        {
            if (this._windowsIdentity != null)
            {
                // Disposing the impersonation context at the end of the using block reverts the
                // thread's identity even when CommitAll throws.
                using (this._windowsIdentity.Impersonate())
                {
                    this.CommitAll();
                }
            }
            else
            {
                this.CommitAll();
            }
        }

        private void CommitAll()
        {
            if (_ipPortType == Phase.IPOnly)
            {
                try
                {
                    NativeMethods.HttpSetSslConfiguration(this._ipPort, this._certHash, this._appId, this._certStoreName, this._revocationFreshnessTime, this._urlRetrievalTimeout, this._flags, this._extendedCachePolicy, this._defaultCertCheck, this._defaultRevocationUrlRetrievalTimeout, this._ctlStoreName);
                }
                catch (COMException ex)
                {
                    // For IP-only bindings an error code equal to ErrorAlreadyExists is swallowed;
                    // any other COM error propagates.
                    if (ex.ErrorCode != ErrorAlreadyExists)
                        throw ex;
                    else
                        return;
                }
            }
            else
            {
                try
                {
                    NativeMethods.HttpSetSslHostnameConfiguration(this._ipPort, this._hostName, (int)this._ipPortType, this._certHash, this._certStoreName);
                }
                catch (COMException ex)
                {
                    // For host-name bindings the already-exists error is tolerated only when the
                    // type includes every bit of Phase.SNIPort; any other type or error code
                    // propagates.
                    if (ex.ErrorCode != ErrorAlreadyExists || (this._ipPortType & Phase.SNIPort) != Phase.SNIPort)
                        throw ex;
                }
            }
        }

        public void Dispose()
        {
            if (this._windowsIdentity != null)
            {
                this._windowsIdentity.Dispose();
                // Clearing the field makes a second Dispose a no-op, and a CommitChanges after
                // Dispose runs CommitAll without impersonation.
                this._windowsIdentity = null;
            }
            GC.SuppressFinalize(this);
        }
    }
}
