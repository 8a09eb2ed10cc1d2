/*
 * Builds a fixed table that maps numeric property ids to MetaPropertyInfo records. It uses that
 * table to answer two questions: which name to show for an id, and whether an id should be deleted
 * for a given version. The constructor fills the dictionary through the two Register overloads.
 * After construction nothing in the class adds to or removes from it, so GetPropertyName and
 * ShouldDeleteProperty only read. An id missing from the table is not an error: GetPropertyName
 * falls back to the id's decimal text and ShouldDeleteProperty answers true.
 */
namespace IisMetadata {
    using System.Collections.Generic;
    
    /// <summary>
    /// Every instance builds its own dictionary, so the whole registration list runs once for each
    /// object constructed. It does not run once per process.
    /// </summary>
    internal class MetaPropertyRegistry {
        
        /// <summary>
        /// Keyed by id, not by name, so lookups need the numeric id. Dictionary.Add rejects a key
        /// it already holds, which means each id can appear only once. This field is assigned only
        /// in the constructor.
        /// </summary>
        private System.Collections.Generic.Dictionary<uint, Microsoft.Web.Deployment.MetaPropertyNameTable.MetaPropertyInfo> properties;
        
        /// <summary>
        /// The dictionary must exist before the first Register call, because both overloads add to
        /// it directly. If the allocation is moved below any Register call, that call throws
        /// NullReferenceException. Deleting a Register line changes results for that id:
        /// GetPropertyName then returns its digits and ShouldDeleteProperty returns true.
        /// </summary>
        public MetaPropertyRegistry() {
            properties = new System.Collections.Generic.Dictionary<uint, Microsoft.Web.Deployment.MetaPropertyNameTable.MetaPropertyInfo>();
            // The ids are not sorted, and lookups never depend on where an entry was registered.
            // Order matters only on failure: if an id repeats, the later Add throws
            // ArgumentException, the constructor fails and no usable instance results.
            Register("Path", 3001u);
            Register("SecureBindings", 2021u);
            // Names are stored verbatim, case included. GetPropertyName hands them back exactly as
            // written here, with no normalisation.
            Register("Enable32BitAppOnWin64", 9040u);
            Register("SetHostName", 2154u);
            Register("UseHostName", 2066u);
            Register("AppPoolRecyclePrivateMemory", 6307u);
            Register("AppPoolRecycleConfigChange", 6306u);
            Register("AppPoolRecycleOnDemand", 6305u);
            Register("AppPoolRecycleIsapiUnhealthy", 6304u);
            Register("AppPoolRecycleMemory", 6303u);
            Register("AppPoolRecycleSchedule", 6302u);
            Register("AppPoolRecycleRequests", 6301u);
            Register("AppPoolRecycleTime", 6300u);
            Register("LogEventOnRecycle", 9037u);
            Register("AspUsePartition", 7047u);
            Register("AspEnableSxs", 7046u);
            Register("AspEnableTracker", 7045u);
            // The three-argument overload passes IIS6AndAboMapper to MetaPropertyInfo for this
            // entry. Entries added with two arguments get whatever the single-argument
            // MetaPropertyInfo constructor sets, so the two kinds can yield different
            // ShouldDeleteProperty answers.
            Register("AspAppServiceFlags", 7044u, Microsoft.Web.Deployment.MetaPropertyNameTable.DeletionDirective.IIS6AndAboMapper);
            Register("ServerConfigAutoPWSync", 6226u);
            Register("ServerConfigSSLAllowEncrypt", 6225u);
            Register("ServerConfigSSL128", 6224u);
            Register("ServerConfigSSL40", 6223u);
            Register("ServerConfigFlags", 1027u);
            Register("AuthAdvNotifyDisable", 6294u);
            Register("AuthChangeDisable", 6293u);
            Register("AuthChangeUnsecure", 6292u);
            Register("PasswordChangeFlags", 2068u);
            Register("LogExtFileHttpSubStatus", 6309u);
            Register("LogExtFileProtocolVersion", 6268u);
            Register("LogExtFileReferer", 6252u);
            Register("LogExtFileCookie", 6251u);
            Register("LogExtFileUserAgent", 6250u);
            Register("LogExtFileServerPort", 6249u);
            Register("LogExtFileTimeTaken", 6248u);
            Register("LogExtFileBytesRecv", 6247u);
            Register("LogExtFileBytesSent", 6246u);
            Register("LogExtFileWin32Status", 6245u);
            Register("LogExtFileHttpStatus", 6244u);
            Register("LogExtFileUriQuery", 6243u);
            Register("LogExtFileUriStem", 6242u);
            Register("LogExtFileMethod", 6241u);
            Register("LogExtFileServerIp", 6240u);
            Register("LogExtFileComputerName", 6239u);
            Register("LogExtFileSiteName", 6238u);
            Register("LogExtFileUserName", 6237u);
            Register("LogExtFileClientIp", 6236u);
            Register("LogExtFileTime", 6235u);
            // This id is out of numeric sequence with its neighbours. That has no effect, because
            // the dictionary is keyed by value rather than by position.
            Register("LogExtFileHost", 6287u);
            Register("LogExtFileDate", 6234u);
            Register("LogExtFileFlags", 4013u);
            Register("NotifyAuthComplete", 6290u);
            Register("NotifyOrderLow", 6267u);
            Register("NotifyOrderMedium", 6266u);
            Register("NotifyOrderHigh", 6265u);
            Register("NotifyEndOfNetSession", 6264u);
            Register("NotifyEndOfRequest", 6263u);
            Register("NotifyLog", 6262u);
            Register("NotifySendRawData", 6261u);
            Register("NotifySendResponse", 6260u);
            Register("NotifyAccessDenied", 6259u);
            Register("NotifyUrlMap", 6258u);
            Register("NotifyAuthentication", 6257u);
            Register("NotifyPreProcHeaders", 6256u);
            Register("NotifyReadRawData", 6255u);
            Register("NotifyNonSecurePort", 6254u);
            Register("NotifySecurePort", 6253u);
            Register("FilterFlags", 2044u);
            Register("EnableDefaultDoc", 6206u);
            Register("DirBrowseShowLongDate", 6204u);
            Register("DirBrowseShowExtension", 6203u);
            Register("DirBrowseShowSize", 6202u);
            Register("DirBrowseShowTime", 6201u);
            Register("DirBrowseShowDate", 6200u);
            Register("EnableDirBrowsing", 6205u);
            Register("DirBrowseFlags", 6005u);
            Register("AuthPersistSingleRequest", 6283u);
            Register("AuthPersistence", 6031u);
            Register("AuthPassport", 6299u);
            Register("AuthMD5", 6221u);
            Register("AuthNTLM", 6220u);
            Register("AuthAnonymous", 6218u);
            Register("AuthBasic", 6219u);
            Register("AuthFlags", 6000u);
            Register("AccessSSLMapCert", 6216u);
            Register("AccessSSLRequireCert", 6215u);
            Register("AccessSSLNegotiateCert", 6214u);
            Register("AccessSSL128", 6217u);
            Register("AccessSSL", 6213u);
            // AccessSSLFlags carries the directive, while the AccessSSL entries registered just
            // above use the plain overload. ShouldDeleteProperty reads only the flags of the exact
            // id it is given, so these ids are answered independently.
            Register("AccessSSLFlags", 6030u, Microsoft.Web.Deployment.MetaPropertyNameTable.DeletionDirective.IIS6AndAboMapper);
            Register("AccessNoPhysicalDir", 6308u);
            Register("AccessNoRemoteScript", 6233u);
            Register("AccessNoRemoteWrite", 6230u);
            Register("AccessNoRemoteRead", 6231u);
            Register("AccessNoRemoteExecute", 6232u);
            Register("AccessScript", 6211u);
            Register("AccessWrite", 6208u);
            Register("AccessRead", 6207u);
            Register("AccessSource", 6282u);
            Register("AccessExecute", 6209u);
            // Likewise, AccessFlags carries the directive and the individual Access entries above
            // it do not. Each id keeps its own answer.
            Register("AccessFlags", 6016u, Microsoft.Web.Deployment.MetaPropertyNameTable.DeletionDirective.IIS6AndAboMapper);
            // AspCalcLineNumber gets the directive while its Asp neighbours do not. A lookup for
            // any neighbouring id never consults this entry.
            Register("AspCalcLineNumber", 7050u, Microsoft.Web.Deployment.MetaPropertyNameTable.DeletionDirective.IIS6AndAboMapper);
            Register("PassportRequireADMapping", 6052u);
            Register("DemandStartThreshold", 9207u);
            Register("AspMaxRequestEntityAllowed", 7053u);
            Register("MaxRequestEntityAllowed", 6051u);
            Register("AspBufferingLimit", 7052u);
            Register("SslCtlStoreName", 5517u);
            Register("SslCtlIdentifier", 5512u);
            Register("AzImpersonationLevel", 6053u);
            Register("AzScopeName", 6050u);
            Register("AzStoreName", 6049u);
            Register("AzEnable", 6048u);
            // Three consecutive entries here use the directive overload, in contrast to the plain
            // entries around them.
            Register("CentralBinaryLoggingEnabled", 4016u, Microsoft.Web.Deployment.MetaPropertyNameTable.DeletionDirective.IIS6AndAboMapper);
            Register("WebSvcExtRestrictionList", 2168u, Microsoft.Web.Deployment.MetaPropertyNameTable.DeletionDirective.IIS6AndAboMapper);
            Register("ApplicationDependencies", 2167u, Microsoft.Web.Deployment.MetaPropertyNameTable.DeletionDirective.IIS6AndAboMapper);
            Register("RestrictionListCustomDesc", 2165u);
            Register("AutoShutdownAppPoolParams", 9036u);
            Register("AutoShutdownAppPoolExe", 9035u);
            Register("LoadBalancerCapabilities", 9034u);
            Register("CgiRestrictionList", 2164u);
            Register("IsapiRestrictionList", 2163u);
            Register("FtpUTF8FileNames", 5020u);
            Register("FtpKeepPartialUploads", 5019u);
            Register("FtpIPAddressInPasvResponse", 5018u);
            Register("FtpsAllowCCC", 5054u);
            Register("FtpsRequire128Bits", 5053u);
            Register("FtpsSecureAnonymous", 5052u);
            Register("FtpsSecureDataChannel", 5051u);
            Register("FtpsSecureControlChannel", 5050u);
            Register("SuppressDefaultFTPBanner", 5017u);
            Register("PassivePortRange", 5016u);
            Register("ADConnectionsPassword", 5015u);
            Register("ADConnectionsUserName", 5014u);
            // Ids range from four-digit values up past 49000. All of them fit in uint, and no
            // range check is applied to ids at registration or lookup.
            Register("XoverTableFile", 45161u);
            Register("Win32Error", 1099u);
            Register("WAMUserPass", 7502u);
            Register("WAMUserName", 7501u);
            // DoDynamicCompression and HcDoDynamicCompression are separate entries with different
            // ids. Each id maps to its own name, so the two are told apart only by their exact
            // strings.
            Register("DoDynamicCompression", 2255u);
            Register("DoStaticCompression", 2256u);
            Register("ExpirePolicyName", 45659u);
            Register("ExpireNewsgroups", 45658u);
            Register("ExpireTime", 45657u);
            Register("ExpireSpace", 45656u);
            Register("FeedErrParmMask", 45482u);
            Register("FeedAdminError", 45481u);
            Register("FeedHandshake", 45480u);
            Register("FeedFeedpairId", 45479u);
            Register("FeedOutgoingPort", 45478u);
            Register("FeedPeerGapSize", 45477u);
            Register("FeedPeerTempDirectory", 45476u);
            Register("FeedNextPullLow", 45475u);
            Register("FeedNextPullHigh", 45474u);
            Register("FeedTempDirectory", 45473u);
            Register("FeedUucpName", 45472u);
            Register("FeedMaxConnectionAttempts", 45471u);
            Register("FeedConcurrentSessions", 45470u);
            Register("FeedDistribution", 45469u);
            Register("FeedDisabled", 45468u);
            Register("FeedCreateAutomatically", 45467u);
            Register("FeedAllowControlMsgs", 45466u);
            Register("FeedInterval", 45465u);
            Register("FeedStartTimeLow", 45464u);
            Register("FeedStartTimeHigh", 45463u);
            Register("FeedPassword", 45462u);
            Register("FeedAccountName", 45461u);
            Register("FeedAuthenticationType", 45460u);
            Register("FeedSecurityType", 45459u);
            Register("FeedNewsgroups", 45458u);
            Register("FeedType", 45457u);
            Register("FeedServerName", 45456u);
            Register("SmtpEventlogLevel", 37027u);
            Register("AddNoHeaders", 37000u);
            Register("SmtpAqueueWait", 36990u);
            Register("SmtpMailNoHelo", 36982u);
            Register("SmtpHeloNoDomain", 36981u);
            Register("SmtpDisableRelay", 36974u);
            Register("SmtpMaxRemoteQThreads", 36964u);
            Register("EtrnSubdomains", 36938u);
            Register("UpdatedDefaultDomain", 36937u);
            Register("UpdatedFQDN", 36936u);
            Register("ConnectResponse", 36907u);
            Register("ShouldPipelineOut", 36901u);
            Register("ShouldPipelineIn", 36902u);
            Register("MaxSmtpErrors", 36887u);
            Register("NameResolutionType", 36885u);
            Register("MaxDirChangeIOSize", 36878u);
            Register("ShouldPickupMail", 36876u);
            Register("MaxMailObjects", 36873u);
            Register("SmtpSSLCertHostnameValidation", 37026u);
            Register("SmtpSSLRequireTrustedCA", 37025u);
            Register("SmtpDomainValidationFlags", 36992u);
            Register("SmtpDotStuffPickupDirFiles", 37030u);
            Register("SmtpUseTcpDns", 36997u);
            Register("NntpOrganization", 45171u);
            Register("NewsCrawlerTime", 45069u);
            Register("HistoryExpiration", 45057u);
            Register("ArticleTimeLimit", 45056u);
            Register("VrOwnModerator", 46163u);
            Register("ExMdbGuid", 46162u);
            Register("VrDoExpire", 46161u);
            Register("VrUseAccount", 46160u);
            Register("FsPropertyPath", 46158u);
            Register("VrDriverProgid", 46157u);
            Register("VrDriverClsid", 46156u);
            Register("UseDigestSSP", 6047u);
            Register("UploadReadAheadSize", 6045u);
            Register("DisableStaticFileCache", 3007u);
            Register("UNCUserName", 3002u);
            Register("UNCPassword", 3003u);
            Register("AppPoolQueueLength", 9017u);
            Register("StartupTimeLimit", 9011u);
            Register("SSLAlwaysNegoClientCert", 5521u);
            Register("SslUseDsMapper", 5519u);
            Register("SSLStoreName", 5511u);
            Register("SSLCertHash", 5506u);
            // SSIExecDisable is one of the directive entries scattered through the list. The
            // directive is an argument per entry; no rule ties it to the entry's position.
            Register("SSIExecDisable", 6028u, Microsoft.Web.Deployment.MetaPropertyNameTable.DeletionDirective.IIS6AndAboMapper);
            Register("SmtpIpRestrictionFlag", 37031u);
            Register("SmtpTurnTimeout", 37009u);
            Register("SmtpServiceVersion", 36931u);
            Register("SmtpServer", 45059u);
            Register("SmtpSaslTimeout", 37007u);
            Register("SmtpRsetTimeout", 37010u);
            Register("SmtpRoutingTableType", 36950u);
            Register("SmtpRemoteRetryThreshold", 36995u);
            Register("SmtpRemoteProgressiveRetry", 36996u);
            Register("SmtpRemoteNDRExpireMinutes", 37020u);
            Register("SmtpRemoteDelayExpireMinutes", 37019u);
            Register("SmtpRcptToTimeout", 37003u);
            Register("SmtpOutboundCommandSupportOptions", 36999u);
            Register("SmtpMailFromTimeout", 37002u);
            Register("SmtpLocalNDRExpireMinutes", 37018u);
            Register("SmtpLocalDelayExpireMinutes", 37017u);
            Register("SmtpInboundCommandSupportOptions", 36998u);
            Register("SmtpHeloTimeout", 37012u);
            Register("SmtpFlushMailFile", 36866u);
            Register("SmtpDsUseCat", 36994u);
            Register("SmtpDsSchemaType", 36954u);
            Register("SmtpDsPort", 37023u);
            Register("SmtpDsPassword", 36958u);
            Register("SmtpDSNOptions", 37021u);
            Register("SmtpDSNLanguageID", 37022u);
            Register("SmtpDsNamingContext", 36956u);
            Register("SmtpDsHost", 36955u);
            Register("SmtpDsFlags", 37024u);
            Register("SmtpDsDomain", 36993u);
            Register("SmtpDsDefaultMailRoot", 36952u);
            Register("SmtpDsDataDirectory", 36951u);
            Register("SmtpDsBindType", 36953u);
            Register("SmtpDsAccount", 36957u);
            Register("SmtpDataTimeout", 37004u);
            Register("SmtpConnectTimeout", 37001u);
            Register("SmtpCommandLogMask", 36864u);
            Register("SmtpClearTextProvider", 36942u);
            Register("SmtpBdatTimeout", 37005u);
            Register("SmtpAuthTimeout", 37006u);
            Register("SmtpAdvQueueDll", 36987u);
            Register("SMPProcessorAffinityMask", 9008u);
            Register("SMPAffinitized", 9007u);
            Register("SmartHostType", 36905u);
            Register("SmartHost", 36906u);
            Register("ShutdownTimeLimit", 9012u);
            Register("ShouldDeliver", 36881u);
            Register("SessionKey", 9999u);
            Register("ServerState", 1016u);
            Register("ServerSize", 1018u);
            Register("ServerListenTimeout", 1020u);
            Register("ServerListenBacklog", 1019u);
            Register("ServerComment", 1015u);
            Register("ServerBindings", 1023u);
            Register("ServerAutoStart", 1017u);
            Register("SendNdrTo", 36922u);
            Register("SendBadTo", 36923u);
            Register("EnabledProtocols", 2023u);
            Register("Bindings", 2022u);
            Register("ScriptMaps", 6014u);
            Register("SaslLogonDomain", 36940u);
            Register("RoutingSources", 36910u);
            Register("RoutingDll", 36883u);
            Register("RouteUserName", 36948u);
            Register("RoutePassword", 36949u);
            Register("RouteActionString", 36947u);
            Register("RouteAction", 36946u);
            Register("RevocationURLRetrievalTimeout", 2162u);
            Register("RevocationFreshnessTime", 2161u);
            Register("RemoteTimeout", 36921u);
            Register("RemoteSmtpSecurePort", 36929u);
            Register("RemoteSmtpPort", 36914u);
            Register("RemoteRetryInterval", 36899u);
            Register("RemoteRetryAttempts", 36898u);
            Register("RelayIpList", 36970u);
            Register("RelayForAuth", 36973u);
            Register("RedirectHeaders", 6044u);
            Register("Realm", 6001u);
            Register("RapidFailProtectionMaxCrashes", 9030u);
            Register("RapidFailProtectionInterval", 9029u);
            Register("RapidFailProtection", 9006u);
            Register("QueueDirectory", 36875u);
            Register("ProcessNTCRIfLoggedOn", 2070u);
            Register("NntpClearTextProvider", 45179u);
            Register("PrettyNamesFile", 45178u);
            Register("Pop3ServiceVersion", 41460u);
            Register("Pop3RoutingTableType", 41183u);
            Register("Pop3RoutingSources", 41174u);
            Register("Pop3RoutingDll", 41177u);
            Register("Pop3MailExpirationTime", 40961u);
            Register("Pop3ExpireStart", 41179u);
            Register("Pop3ExpireMail", 41181u);
            Register("Pop3ExpireDelay", 41178u);
            Register("Pop3DsSchemaType", 41187u);
            Register("Pop3DsPassword", 41191u);
            Register("Pop3DsNamingContext", 41189u);
            Register("Pop3DsHost", 41188u);
            Register("Pop3DsDefaultMailRoot", 41185u);
            Register("Pop3DsDataDirectory", 41184u);
            Register("Pop3DsBindType", 41186u);
            Register("Pop3DsAccount", 41190u);
            Register("Pop3DefaultDomain", 41176u);
            Register("Pop3ClearTextProvider", 41182u);
            Register("PoolIdcTimeout", 6037u);
            Register("PingResponseTime", 9014u);
            Register("PingInterval", 9013u);
            Register("PingingEnabled", 9004u);
            Register("PickupDirectory", 36880u);
            Register("PeriodicRestartPrivateMemory", 9038u);
            Register("PeriodicRestartMemory", 9024u);
            Register("PeriodicRestartTime", 9001u);
            Register("PeriodicRestartSchedule", 9020u);
            Register("PeriodicRestartRequests", 9002u);
            Register("PasswordExpirePrenotifyDays", 2063u);
            Register("PasswordCacheTTL", 2064u);
            Register("OrphanWorkerProcess", 9009u);
            Register("OrphanActionParams", 9032u);
            Register("OrphanActionExe", 9031u);
            // NTAuthenticationProviders carries the directive. It is looked up, like every entry,
            // purely by its id.
            Register("NTAuthenticationProviders", 6032u, Microsoft.Web.Deployment.MetaPropertyNameTable.DeletionDirective.IIS6AndAboMapper);
            Register("NntpUucpName", 45170u);
            Register("NntpServiceVersion", 45175u);
            Register("NewsPickupDirectory", 45173u);
            Register("NewsFailedPickupDirectory", 45174u);
            Register("NewsDropDirectory", 45176u);
            Register("NntpCommandLogMask", 45067u);
            Register("MSDOSDirOutput", 5004u);
            Register("ModeratorFile", 45160u);
            // MinFileBytesPerSec uses the directive overload. Any entry can be switched between
            // overloads without affecting other ids.
            Register("MinFileBytesPerSec", 9205u, Microsoft.Web.Deployment.MetaPropertyNameTable.DeletionDirective.IIS6AndAboMapper);
            Register("MimeMap", 6015u);
            Register("MinorIIsVersionNumber", 1102u);
            Register("MajorIIsVersionNumber", 1101u);
            Register("ServerCommand", 1012u);
            Register("AuthNotifyPwdExpUnsecureURL", 2069u);
            Register("AuthNotifyPwdExpURL", 2062u);
            Register("AuthExpiredURL", 2061u);
            Register("AuthExpiredUnsecureURL", 2067u);
            Register("AuthChangeURL", 2060u);
            Register("ShutdownLatency", 45070u);
            Register("LocalDomains", 36919u);
            Register("PostmasterEmail", 36917u);
            Register("PostmasterName", 36916u);
            Register("MaxSmtpLogonErrors", 36945u);
            Register("MaxSessionSize", 36892u);
            Register("MaxSearchResults", 45181u);
            Register("MaxRecipients", 36895u);
            Register("MaxProcesses", 9003u);
            Register("MaxOutConnectionsPerDomain", 36925u);
            Register("MaxOutConnections", 36894u);
            Register("MaxMessageSize", 36891u);
            Register("MaxGlobalBandwidth", 9201u, Microsoft.Web.Deployment.MetaPropertyNameTable.DeletionDirective.IIS6AndAboMapper);
            Register("MaxEndpointConnections", 1024u);
            Register("MaxConnections", 1014u);
            Register("MaxClientsMessage", 5003u);
            Register("MaxBatchedMessages", 36871u);
            Register("MaxBandwidthBlocked", 1003u);
            Register("MaxBandwidth", 1000u);
            Register("MaxHistoryFiles", 9995u);
            Register("MaxErrorFiles", 9988u);
            Register("MasqueradeDomain", 36912u);
            Register("ManagedPipelineMode", 9041u);
            Register("LogType", 4000u);
            Register("LogPluginClsid", 4011u);
            Register("LogonMethod", 6013u);
            // The four LogOdbc entries all use the directive overload. Other Log entries nearby
            // use the plain overload.
            Register("LogOdbcUserName", 4009u, Microsoft.Web.Deployment.MetaPropertyNameTable.DeletionDirective.IIS6AndAboMapper);
            Register("LogOdbcTableName", 4008u, Microsoft.Web.Deployment.MetaPropertyNameTable.DeletionDirective.IIS6AndAboMapper);
            Register("LogOdbcPassword", 4010u, Microsoft.Web.Deployment.MetaPropertyNameTable.DeletionDirective.IIS6AndAboMapper);
            Register("LogOdbcDataSource", 4007u, Microsoft.Web.Deployment.MetaPropertyNameTable.DeletionDirective.IIS6AndAboMapper);
            Register("LogNonAnonymous", 5008u);
            Register("LogModuleUiId", 4006u);
            Register("LogModuleList", 4012u);
            Register("LogModuleId", 4005u);
            // LogInUTF8 carries the directive, while the surrounding log settings do not.
            Register("LogInUTF8", 9206u, Microsoft.Web.Deployment.MetaPropertyNameTable.DeletionDirective.IIS6AndAboMapper);
            Register("LogFileTruncateSize", 4004u);
            Register("LogFilePeriod", 4003u);
            Register("LogFileLocaltimeRollover", 4015u);
            Register("LogFileDirectory", 4001u);
            Register("LogCustomPropertyNodeID", 4508u);
            Register("LogCustomPropertyServicesString", 4506u);
            Register("LogCustomPropertyName", 4501u);
            Register("LogCustomPropertyMask", 4504u);
            Register("LogCustomPropertyID", 4503u);
            Register("LogCustomPropertyHeader", 4502u);
            Register("LogCustomPropertyDataType", 4505u);
            Register("LogAnonymous", 5007u);
            Register("LocalRetryInterval", 36897u);
            Register("LocalRetryAttempts", 36896u);
            Register("ListFile", 45172u);
            Register("LimitRemoteConnections", 36926u);
            Register("IPSecurity", 6019u);
            Register("InProcessIsapiApps", 2073u);
            Register("ImapServiceVersion", 49652u);
            Register("ImapRoutingTableType", 49376u);
            Register("ImapRoutingSources", 49366u);
            Register("ImapRoutingDll", 49369u);
            Register("ImapMailExpirationTime", 49153u);
            Register("ImapExpireStart", 49371u);
            Register("ImapExpireMail", 49373u);
            Register("ImapExpireDelay", 49370u);
            Register("ImapDsSchemaType", 49380u);
            Register("ImapDsPassword", 49384u);
            Register("ImapDsNamingContext", 49382u);
            Register("ImapDsHost", 49381u);
            Register("ImapDsDefaultMailRoot", 49378u);
            Register("ImapDsDataDirectory", 49377u);
            Register("ImapDsBindType", 49379u);
            Register("ImapDsAccount", 49383u);
            Register("ImapDefaultDomain", 49368u);
            Register("ImapClearTextProvider", 49375u);
            Register("IdleTimeout", 9005u);
            Register("HttpRedirect", 6011u);
            Register("HttpPics", 6003u);
            Register("HttpExpires", 6002u);
            Register("HttpErrorsExistingResponse", 6056u);
            Register("HttpErrors", 6008u);
            Register("HttpCustomHeaders", 6004u);
            Register("HopCount", 36886u);
            Register("HonorClientMsgIds", 45058u);
            Register("HistoryTableFile", 45159u);
            Register("HcSendCacheHeaders", 2220u);
            Register("HcScriptFileExtensions", 2244u);
            Register("HcPriority", 2240u);
            Register("HcOnDemandCompLevel", 2242u);
            Register("HcNoCompressionForRange", 2219u);
            Register("HcNoCompressionForProxies", 2218u);
            Register("HcNoCompressionForHttp10", 2217u);
            Register("HcMinFileSizeForComp", 2226u);
            Register("HcMaxQueueLength", 2224u);
            Register("HcMaxDiskSpaceUsage", 2221u);
            Register("HcIoBufferSize", 2222u);
            Register("HcFilesDeletedPerDiskFree", 2225u);
            Register("HcFileExtensions", 2238u);
            Register("HcExpiresHeader", 2212u);
            Register("HcDynamicCompressionLevel", 2241u);
            Register("HcDoStaticCompression", 2214u);
            Register("HcDoOnDemandCompression", 2215u);
            Register("HcDoDynamicCompression", 2213u);
            Register("HcDoDiskSpaceLimiting", 2216u);
            Register("HcCreateFlags", 2243u);
            Register("HcCompressionDll", 2237u);
            Register("HcCompressionDirectory", 2210u);
            Register("HcCompressionBufferSize", 2223u);
            Register("HcCacheControlHeader", 2211u);
            Register("HeaderWaitTimeout", 9204u);
            Register("GroupVarListFile", 45182u);
            Register("GroupListFile", 45157u);
            Register("GroupHelpFile", 45156u);
            Register("GreetingMessage", 5002u);
            Register("FtpLogInUtf8", 5013u);
            Register("UserIsolationMode", 5012u);
            Register("BannerMessage", 5011u);
            Register("FullyQualifiedDomainName", 36935u);
            Register("FtpDirBrowseShowLongDate", 5010u);
            Register("FrontPageWeb", 2072u);
            Register("FilterState", 2042u);
            Register("FilterPath", 2041u);
            Register("FilterLoadOrder", 2040u);
            Register("FilterEnabled", 2043u);
            Register("FilterEnableCache", 2046u);
            Register("FilterDescription", 2045u);
            Register("FeedReportPeriod", 45180u);
            Register("FeedPostSoftLimit", 45168u);
            Register("FeedPostHardLimit", 45167u);
            Register("ExitMessage", 5001u);
            Register("EtrnDays", 36918u);
            // EnableReverseDnsLookup and EnableReverseDns are distinct entries with distinct ids.
            // Their similar names have no bearing on lookup.
            Register("EnableReverseDnsLookup", 36884u);
            Register("EnableReverseDns", 6029u);
            Register("EnableEditWhileRunning", 9998u);
            Register("EnableDocFooter", 6010u);
            Register("EnableHistory", 9996u);
            Register("BINSchemaTimeStamp", 9991u);
            Register("XMLSchemaTimeStamp", 9992u);
            Register("HistoryMajorVersionNumber", 9994u);
            Register("DropDirectory", 36882u);
            Register("DownlevelAdminInstance", 1021u);
            // DontLog is registered with the directive. GetPropertyName still returns just its
            // name; the directive affects only ShouldDeleteProperty.
            Register("DontLog", 6023u, Microsoft.Web.Deployment.MetaPropertyNameTable.DeletionDirective.IIS6AndAboMapper);
            Register("DoMasquerade", 36913u);
            Register("DomainRouting", 36920u);
            Register("DisallowRotationOnConfigChange", 9018u);
            Register("DisallowOverlappingRotation", 9015u);
            Register("DisableSocketPooling", 1029u);
            Register("DisableNewNews", 45068u);
            Register("DirectoryLevelsToScan", 1022u);
            Register("DefaultModeratorDomain", 45065u);
            Register("DefaultLogonDomain", 6012u);
            Register("DefaultDomain", 36908u);
            Register("DefaultDocFooter", 6009u);
            Register("DefaultDoc", 6006u);
            Register("CustomErrorDescriptions", 2120u);
            Register("CSideEtrnDomains", 36968u);
            Register("CreateProcessAsUser", 6035u);
            Register("CreateCGIWithNewConsole", 6036u);
            Register("CPUResetInterval", 2144u);
            Register("CPULimit", 9023u);
            Register("CPUAction", 9022u);
            Register("ContentIndexed", 6039u);
            Register("ConnectionTimeout", 1013u);
            Register("CollectionComment", 9990u);
            Register("ClusterEnabled", 1025u);
            Register("ClientPostSoftLimit", 45166u);
            Register("ClientPostHardLimit", 45165u);
            Register("ChangeNumber", 9997u);
            Register("CGITimeout", 6033u);
            Register("CertCheckMode", 2160u);
            Register("CentralW3CLoggingEnabled", 2119u);
            Register("CacheISAPI", 6034u);
            Register("CacheControlNoCache", 6041u);
            Register("CacheControlMaxAge", 6042u);
            Register("CacheControlCustom", 6043u);
            Register("BadMailDirectory", 36909u);
            Register("IIs5IsolationModeEnabled", 9203u, Microsoft.Web.Deployment.MetaPropertyNameTable.DeletionDirective.IIS6AndAboMapper);
            Register("AuthTurnList", 36966u);
            Register("AspRunOnEndAnonymously", 7051u, Microsoft.Web.Deployment.MetaPropertyNameTable.DeletionDirective.IIS6AndAboMapper);
            Register("AspExecuteInMTA", 7041u);
            Register("AspTrackThreadingModel", 7020u);
            Register("AspSessionTimeout", 7007u);
            Register("AspSessionMax", 7029u);
            Register("AspScriptTimeout", 7006u);
            Register("AspScriptLanguage", 7012u);
            Register("AspScriptFileCacheSize", 7004u);
            Register("AspScriptErrorSentToBrowser", 7002u);
            Register("AspScriptErrorMessage", 7003u);
            Register("AspScriptEngineCacheMax", 7005u);
            Register("AspRequestQueueMax", 7026u);
            Register("AspQueueTimeout", 7013u);
            Register("AspQueueConnectionTestTime", 7028u);
            Register("AspProcessorThreadMax", 7025u);
            Register("AspSxsName", 7049u);
            Register("AspPartitionID", 7048u);
            Register("AspMaxDiskTemplateCacheFiles", 7040u);
            Register("AspLogErrorRequests", 7001u);
            Register("AspLCID", 7042u);
            Register("AspKeepSessionIDSecure", 7043u);
            Register("AspExceptionCatchEnable", 7015u);
            Register("AspErrorsToNTLog", 7024u);
            Register("AspEnableTypelibCache", 7023u);
            Register("AspEnableParentPaths", 7008u);
            Register("AspEnableChunkedEncoding", 7022u);
            Register("AspEnableAspHtmlFallback", 7021u);
            Register("AspEnableApplicationRestart", 7027u);
            Register("AspDiskTemplateCacheDirectory", 7036u);
            Register("AspCodepage", 7016u);
            Register("AspBufferingOn", 7000u);
            Register("AspAllowSessionState", 7011u);
            Register("AspAllowOutOfProcComponents", 7014u);
            Register("ArticleTableFile", 45158u);
            Register("TraceUriPrefix", 2118u);
            Register("AppWamClsid", 2105u);
            Register("AppRoot", 2103u);
            Register("AppPoolAutoStart", 9028u);
            Register("AppPoolState", 9027u);
            Register("AppPoolCommand", 9026u);
            Register("AppPoolIdentityType", 9021u);
            // AppPoolId carries the directive, while the other AppPool entries registered nearby
            // use the plain overload.
            Register("AppPoolId", 9101u, Microsoft.Web.Deployment.MetaPropertyNameTable.DeletionDirective.IIS6AndAboMapper);
            Register("AppPackageName", 2107u);
            Register("AppPackageID", 2106u);
            Register("AppOopRecoverLimit", 2110u);
            Register("AppIsolated", 2104u);
            Register("ManagedRuntimeVersion", 9039u);
            Register("AppFriendlyName", 2102u);
            Register("AppAllowDebugging", 7018u);
            Register("AppAllowClientDebug", 7019u);
            Register("AnonymousUserPass", 6021u);
            Register("AnonymousUserName", 6020u);
            Register("AnonymousPasswordSync", 6022u);
            Register("AnonymousOnly", 5006u);
            Register("AlwaysUseSsl", 36924u);
            Register("AllowReplaceOnRename", 5009u);
            Register("AllowPathInfoForScriptMappings", 2095u);
            Register("AllowKeepAlive", 6038u);
            Register("AllowFeedPosts", 45063u);
            Register("AllowControlMsgs", 45064u);
            Register("AllowClientPosts", 45062u);
            Register("AllowAnonymous", 5005u);
            Register("AdminServer", 2115u);
            Register("AdminName", 45061u);
            Register("AdminEmail", 45060u);
            Register("AdminACLBin", 6286u);
            Register("AdminACL", 6027u);
            Register("KeyType", 1002u);
            // Names in upper-case underscore form are stored exactly as written. Callers of
            // GetPropertyName therefore see mixed naming styles across ids.
            Register("MD_ETAG_CHANGENUMBER", 2039u);
            Register("MD_SECURITY_SETUP_REQUIRED", 2166u, Microsoft.Web.Deployment.MetaPropertyNameTable.DeletionDirective.IIS6AndAboMapper);
            // New entries can be appended here with an id not used anywhere above. Use the
            // three-argument overload to attach a DeletionDirective; a reused id makes
            // construction throw.
            Register("MD_MAX_GLOBAL_CONNECTIONS", 9202u, Microsoft.Web.Deployment.MetaPropertyNameTable.DeletionDirective.IIS6AndAboMapper);
        }
        
        /// <summary>
        /// Adds an entry built by the single-argument MetaPropertyInfo constructor. Dictionary.Add
        /// throws ArgumentException on a repeated id, so a duplicate in the constructor list fails
        /// construction instead of silently replacing an earlier name.
        /// </summary>
        private void Register(string name, uint id) {
            Microsoft.Web.Deployment.MetaPropertyNameTable.MetaPropertyInfo info = new Microsoft.Web.Deployment.MetaPropertyNameTable.MetaPropertyInfo(name);
            // Every value stored is a freshly constructed object and never null. The lookups rely
            // on this when they treat a null result as "not registered".
            properties.Add(id, info);
        }
        
        /// <summary>
        /// Same as the two-argument overload, except the directive is passed to MetaPropertyInfo
        /// together with the name. The resulting DeleteForIIS6 and DeleteForAboMapper flags come
        /// from that object.
        /// </summary>
        private void Register(string name, uint id, Microsoft.Web.Deployment.MetaPropertyNameTable.DeletionDirective directive) {
            Microsoft.Web.Deployment.MetaPropertyNameTable.MetaPropertyInfo info = new Microsoft.Web.Deployment.MetaPropertyNameTable.MetaPropertyInfo(name, directive);
            properties.Add(id, info);
        }
        
        /// <summary>
        /// Returns the registered name for id, or the id's decimal digits when no entry exists.
        /// Examples: 3001 yields "Path" and 9040 yields "Enable32BitAppOnWin64". An unregistered
        /// 12345 yields "12345", so an unknown id still produces non-empty text.
        /// </summary>
        public string GetPropertyName(uint id) {
            // Starts null; TryGetValue also writes the default, null, on a miss. The null test
            // below therefore sees null exactly when the id is absent.
            Microsoft.Web.Deployment.MetaPropertyNameTable.MetaPropertyInfo info = null;
            string name = null;
            // The bool result is ignored and the null test on info stands in for it. That works
            // only because neither Register overload ever stores null.
            properties.TryGetValue(id, out info);
            if ((info == null)) {
                // InvariantCulture fixes the formatting regardless of the current thread's
                // culture. The fallback text is the same plain decimal digits for every caller.
                name = id.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }
            else {
                name = info.Name;
            }
            return name;
        }
        
        /// <summary>
        /// Decides, for an id and a version, whether deletion applies. Only version 6 selects
        /// DeleteForIIS6; every other value, including 0, 5, 7 or a negative number, selects
        /// DeleteForAboMapper. Examples: (12345, 6) and (12345, 7) both return true because 12345
        /// is unregistered, and (3001, 6) returns the DeleteForIIS6 flag of the Path entry.
        /// </summary>
        public bool ShouldDeleteProperty(uint id, int version) {
            Microsoft.Web.Deployment.MetaPropertyNameTable.MetaPropertyInfo info = null;
            // As in GetPropertyName, the bool result is ignored and a null info means the id is
            // absent.
            properties.TryGetValue(id, out info);
            if ((info != null)) {
                // Compared by exact equality with 6. There is no range or ordering logic, so 7
                // behaves the same as 5.
                if ((version == 6)) {
                    return info.DeleteForIIS6;
                }
                else {
                    return info.DeleteForAboMapper;
                }
            }
            // Reached only for ids missing from the table. Unknown ids are therefore reported as
            // deletable whatever version is passed.
            return true;
        }
    }
}
