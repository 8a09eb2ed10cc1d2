using System;
using System.Globalization;
using System.Net;
using System.Runtime.InteropServices;

namespace Microsoft.Web.Deployment.AxNative
{
    /// <summary>
    /// HTTP.sys's SSL bindings through httpapi.dll's service configuration calls: a binding of an
    /// address and port (ip:port), or of a host name on them. A failed call throws a COMException
    /// whose HRESULT carries the Windows error.
    /// </summary>
    internal static class NativeMethods
    {
        private const int SslCertInfo = 1;
        private const int SslSniCertInfo = 7;
        private const int InitializeConfig = 2;
        private const int ErrorFileNotFound = 2;
        private const int ErrorInsufficientBuffer = 122;

        [StructLayout(LayoutKind.Sequential)]
        private struct HttpApiVersion
        {
            public ushort Major;
            public ushort Minor;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct SslParam
        {
            public int SslHashLength;
            public IntPtr SslHash;
            public Guid AppId;
            public string SslCertStoreName;
            public int DefaultCertCheckMode;
            public int DefaultRevocationFreshnessTime;
            public int DefaultRevocationUrlRetrievalTimeout;
            public string DefaultSslCtlIdentifier;
            public string DefaultSslCtlStoreName;
            public int DefaultFlags;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct SslSet
        {
            public IntPtr IpPort;
            public SslParam Param;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct SniSet
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
            public byte[] IpPort;
            public string Host;
            public SslParam Param;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct SslQuery
        {
            public int QueryDesc;
            public IntPtr IpPort;
            public int Token;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct SniQuery
        {
            public int QueryDesc;
            public int Padding;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
            public byte[] IpPort;
            public string Host;
            public int Token;
        }

        [DllImport("httpapi.dll")]
        private static extern int HttpInitialize(HttpApiVersion version, int flags, IntPtr reserved);

        [DllImport("httpapi.dll")]
        private static extern int HttpTerminate(int flags, IntPtr reserved);

        [DllImport("httpapi.dll")]
        private static extern int HttpSetServiceConfiguration(IntPtr handle, int configId, ref SslSet information, int length, IntPtr overlapped);

        [DllImport("httpapi.dll")]
        private static extern int HttpSetServiceConfiguration(IntPtr handle, int configId, ref SniSet information, int length, IntPtr overlapped);

        [DllImport("httpapi.dll")]
        private static extern int HttpDeleteServiceConfiguration(IntPtr handle, int configId, ref SslSet information, int length, IntPtr overlapped);

        [DllImport("httpapi.dll")]
        private static extern int HttpDeleteServiceConfiguration(IntPtr handle, int configId, ref SniSet information, int length, IntPtr overlapped);

        [DllImport("httpapi.dll")]
        private static extern int HttpQueryServiceConfiguration(IntPtr handle, int configId, ref SslQuery input, int inputLength, IntPtr output, int outputLength, out int returnLength, IntPtr overlapped);

        [DllImport("httpapi.dll")]
        private static extern int HttpQueryServiceConfiguration(IntPtr handle, int configId, ref SniQuery input, int inputLength, IntPtr output, int outputLength, out int returnLength, IntPtr overlapped);

        /// <summary>
        /// The settings of one SSL binding.
        /// </summary>
        internal class SslBinding
        {
            public string CertificateHash;
            public string AppId;
            public string CertificateStoreName;
            public int CertCheckMode;
            public int RevocationFreshnessTime;
            public int UrlRetrievalTimeout;
            public string SslCtlIdentifier;
            public string SslCtlStoreName;
            public int Flags;
        }

        internal static void HttpSetSslConfiguration(string ipPort, string hash, string appId, string storeName, int revocationFreshness, int urlRetrievalTimeout, int flags, string extendedCachePolicy, string defaultCertCheck, int defaultRevocationUrlRetrievalTimeout, string ctlStoreName)
        {
            IntPtr address = AllocateAddress(ipPort);
            byte[] hashBytes = FromHex(hash);
            GCHandle pinned = GCHandle.Alloc(hashBytes, GCHandleType.Pinned);
            try
            {
                SslSet set = new SslSet();
                set.IpPort = address;
                set.Param = Param(pinned.AddrOfPinnedObject(), hashBytes.Length, appId, storeName, defaultCertCheck, revocationFreshness, urlRetrievalTimeout, extendedCachePolicy, ctlStoreName, flags);
                Call(delegate { return HttpSetServiceConfiguration(IntPtr.Zero, SslCertInfo, ref set, Marshal.SizeOf(set), IntPtr.Zero); });
            }
            finally
            {
                pinned.Free();
                Marshal.FreeHGlobal(address);
            }
        }

        internal static void HttpSetSslHostnameConfiguration(string ipPort, string hostName, int type, string hash, string storeName)
        {
            byte[] hashBytes = FromHex(hash);
            GCHandle pinned = GCHandle.Alloc(hashBytes, GCHandleType.Pinned);
            try
            {
                SniSet set = new SniSet();
                set.IpPort = Address(ipPort);
                set.Host = hostName;
                set.Param = Param(pinned.AddrOfPinnedObject(), hashBytes.Length, null, storeName, null, 0, 0, null, null, 0);
                Call(delegate { return HttpSetServiceConfiguration(IntPtr.Zero, SslSniCertInfo, ref set, Marshal.SizeOf(set), IntPtr.Zero); });
            }
            finally
            {
                pinned.Free();
            }
        }

        internal static void HttpDeleteSslConfiguration(string ipPort, string hostName)
        {
            if (string.IsNullOrEmpty(hostName))
            {
                IntPtr address = AllocateAddress(ipPort);
                try
                {
                    SslSet set = new SslSet();
                    set.IpPort = address;
                    Call(delegate { return HttpDeleteServiceConfiguration(IntPtr.Zero, SslCertInfo, ref set, Marshal.SizeOf(set), IntPtr.Zero); });
                }
                finally
                {
                    Marshal.FreeHGlobal(address);
                }
            }
            else
            {
                SniSet set = new SniSet();
                set.IpPort = Address(ipPort);
                set.Host = hostName;
                Call(delegate { return HttpDeleteServiceConfiguration(IntPtr.Zero, SslSniCertInfo, ref set, Marshal.SizeOf(set), IntPtr.Zero); });
            }
        }

        /// <summary>
        /// The binding of the address and port (and host name, when one is given); null when
        /// HTTP.sys holds none.
        /// </summary>
        internal static SslBinding HttpQuerySslConfiguration(string ipPort, string hostName)
        {
            IntPtr address = AllocateAddress(ipPort);
            IntPtr output = IntPtr.Zero;
            try
            {
                SslQuery sslQuery = new SslQuery();
                sslQuery.IpPort = address;
                SniQuery sniQuery = new SniQuery();
                sniQuery.IpPort = Address(ipPort);
                sniQuery.Host = hostName;
                bool byHost = !string.IsNullOrEmpty(hostName);
                int length = 1024;
                int error;
                HttpInitialize(new HttpApiVersion { Major = 1, Minor = 0 }, InitializeConfig, IntPtr.Zero);
                do
                {
                    if (output != IntPtr.Zero)
                    {
                        Marshal.FreeHGlobal(output);
                    }
                    output = Marshal.AllocHGlobal(length);
                    error = byHost
                        ? HttpQueryServiceConfiguration(IntPtr.Zero, SslSniCertInfo, ref sniQuery, Marshal.SizeOf(sniQuery), output, length, out length, IntPtr.Zero)
                        : HttpQueryServiceConfiguration(IntPtr.Zero, SslCertInfo, ref sslQuery, Marshal.SizeOf(sslQuery), output, length, out length, IntPtr.Zero);
                }
                while (error == ErrorInsufficientBuffer);
                HttpTerminate(InitializeConfig, IntPtr.Zero);
                if (error == ErrorFileNotFound)
                {
                    return null;
                }
                ThrowOnError(error);
                SslParam param = byHost
                    ? ((SniSet)Marshal.PtrToStructure(output, typeof(SniSet))).Param
                    : ((SslSet)Marshal.PtrToStructure(output, typeof(SslSet))).Param;
                byte[] hash = new byte[param.SslHashLength];
                Marshal.Copy(param.SslHash, hash, 0, hash.Length);
                SslBinding binding = new SslBinding();
                binding.CertificateHash = BitConverter.ToString(hash).Replace("-", string.Empty);
                binding.AppId = param.AppId.ToString("B");
                binding.CertificateStoreName = param.SslCertStoreName;
                binding.CertCheckMode = param.DefaultCertCheckMode;
                binding.RevocationFreshnessTime = param.DefaultRevocationFreshnessTime;
                binding.UrlRetrievalTimeout = param.DefaultRevocationUrlRetrievalTimeout;
                binding.SslCtlIdentifier = param.DefaultSslCtlIdentifier;
                binding.SslCtlStoreName = param.DefaultSslCtlStoreName;
                binding.Flags = param.DefaultFlags;
                return binding;
            }
            finally
            {
                if (output != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(output);
                }
                Marshal.FreeHGlobal(address);
            }
        }

        private static SslParam Param(IntPtr hash, int hashLength, string appId, string storeName, string certCheck, int freshness, int urlRetrievalTimeout, string ctlIdentifier, string ctlStoreName, int flags)
        {
            SslParam param = new SslParam();
            param.SslHash = hash;
            param.SslHashLength = hashLength;
            param.AppId = string.IsNullOrEmpty(appId) ? Guid.Empty : new Guid(appId);
            param.SslCertStoreName = storeName;
            param.DefaultCertCheckMode = string.IsNullOrEmpty(certCheck) ? 0 : int.Parse(certCheck, CultureInfo.InvariantCulture);
            param.DefaultRevocationFreshnessTime = freshness;
            param.DefaultRevocationUrlRetrievalTimeout = urlRetrievalTimeout;
            param.DefaultSslCtlIdentifier = ctlIdentifier;
            param.DefaultSslCtlStoreName = ctlStoreName;
            param.DefaultFlags = flags;
            return param;
        }

        private static void Call(Func<int> call)
        {
            HttpInitialize(new HttpApiVersion { Major = 1, Minor = 0 }, InitializeConfig, IntPtr.Zero);
            try
            {
                ThrowOnError(call());
            }
            finally
            {
                HttpTerminate(InitializeConfig, IntPtr.Zero);
            }
        }

        private static void ThrowOnError(int error)
        {
            if (error != 0)
            {
                throw new COMException(new System.ComponentModel.Win32Exception(error).Message, unchecked((int)0x80070000) | error);
            }
        }

        /// <summary>
        /// ip:port as a SOCKADDR_IN (in a SOCKADDR_STORAGE's 128 bytes).
        /// </summary>
        private static byte[] Address(string ipPort)
        {
            int colon = ipPort.LastIndexOf(':');
            byte[] address = IPAddress.Parse(ipPort.Substring(0, colon)).GetAddressBytes();
            int port = int.Parse(ipPort.Substring(colon + 1), CultureInfo.InvariantCulture);
            byte[] sockaddr = new byte[128];
            sockaddr[0] = 2;
            sockaddr[2] = (byte)(port >> 8);
            sockaddr[3] = (byte)port;
            Array.Copy(address, 0, sockaddr, 4, 4);
            return sockaddr;
        }

        private static IntPtr AllocateAddress(string ipPort)
        {
            byte[] sockaddr = Address(ipPort);
            IntPtr address = Marshal.AllocHGlobal(sockaddr.Length);
            Marshal.Copy(sockaddr, 0, address, sockaddr.Length);
            return address;
        }

        private static byte[] FromHex(string hex)
        {
            byte[] bytes = new byte[(hex ?? string.Empty).Length / 2];
            for (int i = 0; i < bytes.Length; i++)
            {
                bytes[i] = byte.Parse(hex.Substring(i * 2, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            }
            return bytes;
        }
    }
}
