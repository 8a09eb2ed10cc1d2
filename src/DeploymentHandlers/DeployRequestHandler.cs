/*
 * Handles deployment agent HTTP requests. BeginDeploy wraps each request in a ConnectionInfo async
 * result, and ExecuteRequest logs failures. ProcessRequest checks the client and server version
 * ranges, applies the requested cultures and correlation ids, then dispatches on the HTTP verb and
 * the Method request header. POST runs a Sync, GetPackage or Background request, HEAD reports
 * version bounds and can probe a provider, and any other verb gets 405. Exceptions travel up to
 * BeginDeploy, which turns them into a status code and error headers. Only a Background request
 * leaves the async result uncompleted when BeginDeploy returns.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using App.IisVersions;
using App.TraceHelpers;
using App.TraceMessages;
using Deployment.Connections;
using Deployment.Options;
using Deployment.Resources;
using Deployment.Session;
using Deployment.Settings;
using Deployment.Sync;
using Deployment.Tracing;
using Deployment2;
using DeploymentTracing;
using HttpContextAdapters;
using Installation;
using Keys;
using Levels2;
using OffsetTables;
using PackageReaders;
using Paths2;
using SerializedIndex;
using Serialization;
using Streams;
using Sync2;
using ThrottledStreams;
using Tracing3;
using VersionInfo2;
using VisualStudioInfo;
using an;
using vz;
using kl;
using wa;
using tr;
using fy;
using zg;
using ip;
using a;
using hh;
using yb;

namespace DeploymentHandlers
{
    public static class DeployRequestHandler
    {
        /// <summary>
        /// Filled lazily through ServerAcceptableRepairEventIds. ExecuteRequest traces error codes
        /// in this list as warnings instead of errors.
        /// </summary>
        private static List<KeyCode> _serverAcceptableRepairEventIds = new List<KeyCode>();

        /// <summary>
        /// Runs once, before the first member access. It makes sure connection limits are
        /// initialized, and it adds the event log trace listener only when not in secondary mode.
        /// </summary>
        static DeployRequestHandler()
        {
            ConnectionLimits.EnsureInitialized();
            if (!IisVersionChecks.IsSecondaryMode())
            {
                TraceListenerSetup.AddEventLogListener();
            }
        }

        private static List<KeyCode> ServerAcceptableRepairEventIds
        {
            get
            {
                // On the first read the list is empty and gets RetryableError. After that it holds
                // that one entry and is returned as is.
                if (_serverAcceptableRepairEventIds.Count == 0)
                {
                    _serverAcceptableRepairEventIds.Add(KeyCode.RetryableError);
                }
                return _serverAcceptableRepairEventIds;
            }
        }

        public static IAsyncResult BeginDeploy(ProjectInfo context, AsyncCallback cb, object extraData)
        {
            SerializationHelper.SerializationEnabled = true;

            // Stays true unless ExecuteRequest returns false. A failure in StartAsync, or anywhere
            // else in the request, therefore still completes the async result in the finally
            // block.
            bool endRequest = true;
            // Fallback start time for the error headers if StartAsync throws. It is replaced by
            // the request's own timestamp once StartAsync succeeds.
            DateTime requestStartTime = DateTime.Now;

            ConnectionInfo result = new ConnectionInfo(context, cb, extraData);
            try
            {
                result.StartAsync();
                requestStartTime = context.RequestTimestamp;
                endRequest = ExecuteRequest(result);
            }
            catch (Exception e)
            {
                try
                {
                    HttpStatusCode statusCode;
                    Exception failure;

                    // Authentication and authorization failures map to 401, a request the
                    // client cannot make of this agent (its versions) keeps the 406 it was
                    // answered with, and every other failure maps to 500.
                    if (e is SyncRequiredException || e is UriFailureException || e is UnauthorizedAccessException)
                    {
                        statusCode = HttpStatusCode.Unauthorized;
                    }
                    else if (e is Microsoft.Web.Deployment.DeploymentClientServerException)
                    {
                        statusCode = HttpStatusCode.NotAcceptable;
                    }
                    else
                    {
                        statusCode = HttpStatusCode.InternalServerError;
                    }
                    // For a version mismatch this repeats the 406 that ValidateAndSet already set.
                    context.SetResponseStatus((int)statusCode, statusCode.ToString());

                    // Converts the exception into the form sent to clients, taking into account
                    // whether the request required authentication.
                    failure = DeploymentStreamWriter.ToDeploymentException(context.RequiresAuthentication, e);

                    // The start time is sent as the ToBinary value of the UTC DateTime, a signed
                    // 64-bit integer written with invariant digits, so the exact instant and its
                    // Kind can be rebuilt from it.
                    context.SetResponseHeader("DorvoDex.ExceptionTimeStamp", requestStartTime.ToUniversalTime().ToBinary().ToString(CultureInfo.InvariantCulture));
                    context.SetResponseHeader("DorvoDex.Exception", StreamHelper.FormatObject(failure));
                }
                catch (Exception writeException)
                {
                    // If setting the error response fails, both exceptions are logged with the
                    // unhandled-error message and tagged with the request id. The second entry is
                    // labelled SetResponseError in place of the request id.
                    string errorText = context.AppendRequestId(new string[] { 
                        StringFormatter.Format(
                        StringResources.AgentUnhandledErrorTraceMessage, 
                        new object[] { context.RequestId, requestStartTime, e }),
                        StringFormatter.Format(
                        StringResources.AgentUnhandledErrorTraceMessage, 
                        new object[] { "SetResponseError", requestStartTime, writeException }) }
                    );

                    TraceHelper.LogInfo(LogLevel.Normal, errorText);
                }
            }
            finally
            {
                if (endRequest)
                {
                    result.CompletionSynchronous = true;
                    // Completed synchronously here. A Background request comes back as false from
                    // ExecuteRequest and is not completed by this method.
                    result.Complete();
                }
                // Flushes the logs on every path, whether the request succeeded or failed.
                TraceForwarder.FlushLog();
            }

            return result;
        }

        /// <summary>
        /// Runs ProcessRequest and logs any exception together with the host correlation ids. A
        /// HandledRequestException is logged using its inner exception, then swallowed, and the
        /// request is ended. Every other exception is rethrown so BeginDeploy can turn it into a
        /// status code.
        /// </summary>
        private static bool ExecuteRequest(ConnectionInfo result)
        {
            ProjectInfo context = result.Context;
            // The default code is what gets logged when the exception is not a
            // DeploymentErrorException.
            KeyCode errorCode = default(KeyCode);
            bool endRequest;
            try
            {
                endRequest = ProcessRequest(result);
            }
            catch (Exception e)
            {
                TraceLevel traceLevel = TraceLevel.Error;
                object error;
                bool handled;
                string message, hostCorrelationId, hostCorrelationSource;

                if (e is HandledRequestException)
                {
                    handled = true;
                    error = e.InnerException;
                }
                else
                {
                    handled = false;
                    DeploymentErrorException deploymentError = e as DeploymentErrorException;
                    if (deploymentError != null)
                    {
                        errorCode = deploymentError.ErrorCode;
                        error = StringFormatter.Format(StringResources.ErrorMessageWithDetailsOnNextLine, new object[] { deploymentError.ErrorCode, deploymentError });
                        // An explicit trace level on the error wins. Otherwise codes in
                        // ServerAcceptableRepairEventIds, such as RetryableError, drop to Warning,
                        // and everything else stays at Error.
                        if (deploymentError.TraceLevelSetting.HasValue)
                        {
                            traceLevel = deploymentError.TraceLevelSetting.Value;
                        }
                        else if (ServerAcceptableRepairEventIds.Contains(deploymentError.ErrorCode))
                        {
                            traceLevel = TraceLevel.Warning;
                        }
                    }
                    else
                    {
                        error = e;
                    }
                }

                message = context.AppendRequestId(new string[] {
                    StringFormatter.Format(StringResources.AgentHandledErrorTraceMessage, new object[] { context.RequestId, context.RequestTimestamp, error }) });
                Transfer.GetApiCorrelationIds(context, out hostCorrelationId, out hostCorrelationSource);
                TraceHelper.LogMessageWithContext(hostCorrelationId, hostCorrelationSource, errorCode.ToString(), traceLevel, LogLevel.Normal, message);

                if (!handled)
                {
                    // The bare throw keeps the original stack trace for BeginDeploy.
                    throw;
                }
                endRequest = true;
            }

            return endRequest;
        }

        /// <summary>
        /// Returns true when the request is finished once this call returns. It returns false only
        /// for Background requests handed to StartRequest.
        /// </summary>
        private static bool ProcessRequest(ConnectionInfo result)
        {
            ProjectInfo context = result.Context;
            // Set before validation, so the header is already on the response when ValidateAndSet
            // throws.
            context.SetResponseHeader("DorvoDex.Response", "v1");

            // Version negotiation runs before any other request header is read. A mismatch throws,
            // and nothing below runs.
            ValidateAndSet(context);

            string hostCorrelationId, hostCorrelationSource;
            string requestCulture;
            // Both culture headers are optional. Each one that is present changes the current
            // thread's UI or formatting culture, and unknown names fall back to en-US.
            if (context.TryGetRequestHeader("DorvoDex.RequestUICulture", out requestCulture))
            {
                Thread.CurrentThread.CurrentUICulture = ValidateCultureName(requestCulture);
            }

            if (context.TryGetRequestHeader("DorvoDex.RequestCulture", out requestCulture))
            {
                Thread.CurrentThread.CurrentCulture = ValidateCultureName(requestCulture);
            }

            // Read before the verb check because SetCorrelationIds traces it for every request,
            // whatever the verb.
            string method = context.GetRequestHeader("DorvoDex.Method");

            int? passId = null;
            string passIdStr = String.Empty;
            // PassId is optional. When present it must be an invariant integer; int.Parse throws
            // on anything else, and that exception reaches BeginDeploy, which answers 500.
            if (context.TryGetRequestHeader("DorvoDex.PassId", out passIdStr))
            {
                passId = int.Parse(passIdStr, CultureInfo.InvariantCulture);
            }

            SetCorrelationIds(context, method, passId, out hostCorrelationId, out hostCorrelationSource);

            if (context.RequestMethod == "POST")
            {
                Depth methodEnum;

                try
                {
                    // This parse is case-sensitive, unlike the one on the HEAD probe path. Any
                    // parse failure, including a missing header, becomes an unknown-method
                    // DeploymentException.
                    methodEnum = (Depth)Enum.Parse(typeof(Depth), method);
                }
                catch
                {
                    throw new Microsoft.Web.Deployment.DeploymentException(StringResources.UnknownAgentMethod, new object[] { method });
                }

                // Parsed values that have no case here fall out of the switch, and the method
                // returns true.
                switch (methodEnum)
                {
                    case Depth.Sync:
                        SyncRequest(result, passId, hostCorrelationId, hostCorrelationSource);
                        break;
                    case Depth.GetPackage:
                        GetPackageRequest(context, hostCorrelationId, hostCorrelationSource);
                        break;
                    case Depth.Background:
                        // Background returns StartRequest's false, so BeginDeploy leaves the async
                        // result uncompleted.
                        return StartRequest(result);
                }
            }
            else if (context.RequestMethod == "HEAD")
            {
                // HEAD answers with the version bounds and, when a method header is sent, with a
                // provider probe result.
                DisplayVersion(context);
            }
            else
            {
                // Any other verb gets 405 without further processing.
                context.SetResponseStatus((int)HttpStatusCode.MethodNotAllowed, HttpStatusCode.MethodNotAllowed.ToString());
            }

            return true;
        }

        /// <summary>
        /// Fetches the host correlation ids for the caller. It then writes a received-request line,
        /// built from the verb, request id, sid header, method, correlation source and pass id, to
        /// both trace sinks.
        /// </summary>
        private static void SetCorrelationIds(ProjectInfo context, string method, int? passId, out string hostCorrelationId, out string hostCorrelationSource)
        {
            Transfer.GetApiCorrelationIds(context, out hostCorrelationId, out hostCorrelationSource);
            string sid = context.GetRequestHeader("DorvoDex.sid");
            string traceStatement = StringFormatter.Format(
                StringResources.ReceivedRequestEtwEvent,
                new object[] { context.RequestMethod, context.RequestId, sid, method, hostCorrelationSource, passId });
            TraceForwarder.WriteConnectionInfo(traceStatement, hostCorrelationId, hostCorrelationSource);
            TraceForwarder.LogSiteConnectionInfo(hostCorrelationId, traceStatement);
        }

        /// <summary>
        /// Uses the same two trace sinks as SetCorrelationIds and then flushes at once, so each
        /// start and finish marker is written immediately.
        /// </summary>
        private static void LogRequestTrace(ProjectInfo context, string message)
        {
            string hostCorrelationId = null;
            string hostCorrelationSource = null;
            Transfer.GetApiCorrelationIds(context, out hostCorrelationId, out hostCorrelationSource);
            TraceForwarder.WriteConnectionInfo(message, hostCorrelationId, hostCorrelationSource);
            TraceForwarder.LogSiteConnectionInfo(hostCorrelationId, message);
            TraceForwarder.FlushLog();
        }

        /// <summary>
        /// Rejects a client whose version range does not meet the server's. For example, client 2.0
        /// against a server minimum of 3.0 fails the first test, and a client minimum of 4.0
        /// against server version 3.5 fails the second. Both cases set 406 and throw
        /// DeploymentClientServerException, which BeginDeploy answers with 406 again.
        /// </summary>
        private static void ValidateAndSet(ProjectInfo context)
        {
            Version clientVersion = context.ClientVersion;
            Version clientMinVersion = context.ClientMinVersion;

            Version serverVersion = InstallPaths.ProductVersion;
            Version serverMinVersion = InstallPaths.MinimumVersion;

            if (clientVersion < serverMinVersion)
            {
                context.SetResponseStatus((int)HttpStatusCode.NotAcceptable, HttpStatusCode.NotAcceptable.ToString());

                string message = StringFormatter.Format(StringResources.ClientMaxVersionLowerThanServer, new object[] { clientVersion, serverMinVersion });
                // Legacy clients read the error from this base64 UTF-8 header, presumably because
                // they do not parse DorvoDex.Exception.
                if (clientVersion <= AssemblyVersionInfo.LegacyVersion)
                {
                    context.SetResponseHeader("DorvoDex.ExceptionMessage", Convert.ToBase64String(Encoding.UTF8.GetBytes(message)));
                }

                // The exception carries the formatted message and also the resource with its
                // arguments.
                throw new Microsoft.Web.Deployment.DeploymentClientServerException(message, StringResources.ClientMaxVersionLowerThanServer, new object[] { clientVersion, serverMinVersion });
            }
            else if (clientMinVersion > serverVersion)
            {
                context.SetResponseStatus((int)HttpStatusCode.NotAcceptable, HttpStatusCode.NotAcceptable.ToString());
                throw new Microsoft.Web.Deployment.DeploymentClientServerException(
                    StringFormatter.Format(StringResources.ClientMinVersionHigherThanServer, new object[] { clientMinVersion, serverVersion }),
                    StringResources.ClientMinVersionHigherThanServer,
                    new object[] { clientMinVersion, serverVersion });
            }
        }

        /// <summary>
        /// CreateSpecificCulture turns a neutral name such as fr into a specific culture such as
        /// fr-FR. Unknown, invalid or null names throw an ArgumentException or one of its
        /// subclasses, and the method falls back to en-US.
        /// </summary>
        private static System.Globalization.CultureInfo ValidateCultureName(string culture)
        {
            System.Globalization.CultureInfo info;
            try
            {
                info = CultureInfo.CreateSpecificCulture(culture);
            }
            catch (ArgumentException)
            {
                info = CultureInfo.CreateSpecificCulture("en-US");
            }

            return info;
        }

        /// <summary>
        /// A missing or empty method header skips the probe. Otherwise a bad method or a failed
        /// probe throws before the 200 status and the version headers are set.
        /// </summary>
        private static void DisplayVersion(ProjectInfo context)
        {
            string method = context.GetRequestHeader("DorvoDex.Method");
            if (!string.IsNullOrEmpty(method))
            {
                ValidateMethodAndPermission(context, method);
            }

            context.SetResponseStatus(200, HttpStatusCode.OK.ToString());
            context.SetResponseHeader("DorvoDex.VersionMax", InstallPaths.ProductVersion.ToString());
            context.SetResponseHeader("DorvoDex.VersionMin", InstallPaths.MinimumVersion.ToString());
            // Content-Length 0 marks the HEAD answer as having no body.
            context.SetResponseHeader("Content-Length", "0");
        }

        /// <summary>
        /// Accepts only the Probe method, parsed case-insensitively, and requires the ProviderName
        /// header. Any other input throws DeployException with BadRequest. The answer goes into a
        /// response header named after Depth.Probe: True only when the provider is registered and,
        /// for an HttpContextRequest, Read is allowed on the target path.
        /// </summary>
        internal static void ValidateMethodAndPermission(ProjectInfo context, string method)
        {
            string providerName = context.GetRequestHeader("ProviderName");
            string providerPath = context.GetRequestHeader("ProviderPath");
            string message = null;

            Depth methodEnum;

            try
            {
                methodEnum = (Depth)Enum.Parse(typeof(Depth), method, true);
            }
            catch (ArgumentException)
            {
                message = StringFormatter.Format(StringResources.AgentBadRequestHeaderMethodGetProvider, new object[] { method });
                throw new DeployException(KeyCode.BadRequest, message, message);
            }

            if (methodEnum != Depth.Probe)
            {
                message = StringFormatter.Format(StringResources.AgentBadRequestHeaderMethodGetProvider, new object[] { method });
                throw new DeployException(KeyCode.BadRequest, message, message);
            }

            if (!string.IsNullOrEmpty(providerName))
            {
                bool providerExists = true;
                bool allDataAccess = true;
                ProviderBase provider = null;
                if (!DeploymentProviderRegistry.ProviderFactories.TryGetProvider(providerName, out provider))
                {
                    providerExists = false;
                }

                // No permission check runs for a context that is not an HttpContextRequest, so a
                // registered provider alone yields True.
                HttpContextRequest hostingServerContext = context as HttpContextRequest;
                if (providerExists && hostingServerContext != null)
                {
                    string actualUriPath;
                    if (!string.IsNullOrEmpty(providerPath))
                    {
                        actualUriPath = providerPath;
                    }
                    else
                    {
                        // Without an explicit ProviderPath, permission is checked against the site
                        // name joined with the app name.
                        actualUriPath = PathHelper.CombineUrlPath(hostingServerContext.SiteName, hostingServerContext.AppName);
                    }

                    if (!DiagnosticsSettings.IsOperationAllowed(providerName, "Read", actualUriPath))
                    {
                        allDataAccess = false;
                    }
                }

                if (providerExists && allDataAccess)
                {
                    context.SetResponseHeader(Depth.Probe.ToString(), bool.TrueString);
                }
                else
                {
                    context.SetResponseHeader(Depth.Probe.ToString(), bool.FalseString);
                }
                // Returns here, so the missing-provider-name error below is reached only when
                // ProviderName is empty.
                return;
            }

            message = StringResources.AgentBadRequestHeaderProviderNameGetProvider;
            throw new DeployException(KeyCode.BadRequest, message, message);
        }

        /// <summary>
        /// Starts a Background request. It requires a request id, sets 200, registers the async
        /// result with TraceConnection, and returns false so that BeginDeploy does not complete the
        /// result.
        /// </summary>
        private static bool StartRequest(ConnectionInfo result)
        {
            ProjectInfo context = result.Context;

            if (string.IsNullOrEmpty(context.RequestId))
            {
                throw new Microsoft.Web.Deployment.DeploymentException(StringResources.AgentExpectingHeader, new object[] { "DorvoDex.RequestId" });
            }

            context.SetResponseStatus(200, HttpStatusCode.OK.ToString());

            var requestTimer = new Stopwatch();
            requestTimer.Start();

            TraceConnection.RegisterConnection(result);

            requestTimer.Stop();

            // A registration that takes more than 5000 ms is logged as an error, but only when the
            // context is an HttpContextRequest that can supply a user and site name.
            if (requestTimer.ElapsedMilliseconds > 5000)
            {
                HttpContextRequest hostingServerContext = context as HttpContextRequest;
                if (hostingServerContext != null)
                {
                    TraceHelper.LogErrorWithContext(hostingServerContext.UserName, hostingServerContext.SiteName, "START_TRACE_TOOK_LONG", LogLevel.Normal, StringFormatter.Format("Calling TraceEventSerializer.StartTrace(asyncData) took '{0}' ms", new object[] { requestTimer.ElapsedMilliseconds }));
                }
            }

            return false;
        }

        /// <summary>
        /// Serves a package. It builds the source SyncItem from the option headers, reads from the
        /// request body the tables the client sends, then writes the item to the response with the
        /// deployment content type.
        /// </summary>
        private static void GetPackageRequest(ProjectInfo context, string hostCorrelationId, string hostCorrelationSource)
        {
            TraceHelper.LogInfo(LogLevel.Normal, context.AppendRequestId(new string[] {
                StringResources.TraceStartHandlingGetPackageRequest }));
            LogRequestTrace(context, StringResources.TraceStartHandlingGetPackageRequest);

            SyncItem sourceObject = CreateSyncItem(context, null);
            try
            {
                sourceObject.Context.Options.LogFilePath = hostCorrelationSource;
                sourceObject.Context.Options.UserName = hostCorrelationId;

                // ACLs are included only when the request is tied to a site.
                bool includeAcls = !context.HasNoSite;

                IntLongMap destPayloadTable = null;
                ObjectIndex destContentRootTable = new ObjectIndex();

                using (Stream requestStream = context.GetRequestStream())
                {
                    // Without the PrefetchPayload header the body starts with a payload table,
                    // which must be read before the content-root index because both come from one
                    // stream. With the header, the writer receives a null payload table.
                    if (String.IsNullOrEmpty(context.GetRequestHeader("DorvoDex.PrefetchPayload")))
                    {
                        destPayloadTable = new IntLongMap();
                        destPayloadTable.Load(requestStream);
                    }
                    destContentRootTable.ReadIndex(requestStream);
                }

                context.SetResponseStatus(200, HttpStatusCode.OK.ToString());
                context.SetResponseHeader("Content-Type", "application/dorvodex");

                // The tables read from the client are handed to the writer together with
                // includeAcls and the request timestamp. The writer is disposed before the finally
                // block disposes the source item, even if writing throws.
                using (DeploymentStreamWriter writer = new DeploymentStreamWriter(context.ResponseStream, destPayloadTable, destContentRootTable, null, includeAcls, context.RequestTimestamp, context.RequiresAuthentication, true, null))
                {
                    writer.WriteItem(sourceObject, false);
                }
            }
            finally
            {
                if (sourceObject != null)
                {
                    sourceObject.Dispose();
                }
            }

            // Reached only when no exception escaped, so a failed request gets no finish marker.
            TraceHelper.LogInfo(LogLevel.Normal, context.AppendRequestId(new string[] {
                StringResources.TraceFinishedHandlingGetPackageRequest }));
            LogRequestTrace(context, StringResources.TraceFinishedHandlingGetPackageRequest);
        }

        private static void DrainRequestStream(Stream stream)
        {
            // Consumes whatever remains of the request body.
            StreamHelper.DrainStream(stream);
        }

        /// <summary>
        /// Runs one sync pass. The request body is a package stream read as the source, the
        /// destination is built from the option headers, and the outcome is written to the response
        /// through a TraceConnection.
        /// </summary>
        private static void SyncRequest(ConnectionInfo result, int? passId, string hostCorrelationId, string hostCorrelationSource)
        {
            ProjectInfo context = result.Context;
            TraceHelper.LogInfo(LogLevel.Normal, context.AppendRequestId(new string[] {
                StringResources.TraceStartHandlingSyncRequest }));
            LogRequestTrace(context, StringResources.TraceStartHandlingSyncRequest);

            if (string.IsNullOrEmpty(context.RequestId))
            {
                throw new Microsoft.Web.Deployment.DeploymentException(StringResources.AgentExpectingHeader, new object[] { "DorvoDex.RequestId" });
            }

            // Opened before any header is parsed, so every later failure can be written into the
            // connection. The finally block then disposes the connection onto the response stream.
            TraceConnection connection = TraceConnection.OpenConnection(result);
            try
            {
                try
                {
                    string syncOptionsText = context.GetRequestHeader("DorvoDex.SyncOptions");
                    if (string.IsNullOrEmpty(syncOptionsText))
                    {
                        throw new Microsoft.Web.Deployment.DeploymentException(StringResources.AgentExpectingHeader, new object[] { "DorvoDex.SyncOptions" });
                    }

                    bool parsed = false;
                    // Deserialization is capped at ConnectionLimits.MaxStringLength. When parsed
                    // comes back false the value was not accepted, and the request fails with
                    // BadRequest.
                    SyncRuleSet syncOptions = (SyncRuleSet)StreamHelper.TryReadValue(syncOptionsText, out parsed, ConnectionLimits.MaxStringLength);
                    if (!parsed)
                    {
                        throw new DeployException(KeyCode.BadRequest, StringResources.DeserializeLargeStringError, StringResources.DeserializeLargeStringError);
                    }

                    // Disposal runs in reverse order: destination item, source item, reader,
                    // expansion context, then the throttled request stream.
                    using (Stream requestStream = new ThrottledStream(context.GetRequestStream()))
                    using (ExpansionContext expansionContext = new ExpansionContext(new DeploymentOptions(), null))
                    using (PackageStreamReader reader = new PackageStreamReader(requestStream, expansionContext))
                    using (SyncItem sourceItem = SyncItem.Create(reader.CreateObjectEntry()))
                    using (SyncItem destItem = CreateSyncItem(context, sourceItem))
                    {
                        IntLongMap payloadTable = new IntLongMap();
                        ObjectIndex contentRootTable = new ObjectIndex();
                        string swapSlotName = null;
                        bool autoSwap = false;

                        // Both items report trace events to the connection. The source copies the
                        // destination's trace level, so both sides trace at the same level.
                        destItem.Context.Options.TraceMessage += new EventHandler<TraceEvent>(connection.TraceEventHandler);
                        destItem.Context.Options.LogFilePath = hostCorrelationSource;
                        destItem.Context.Options.UserName = hostCorrelationId;
                        sourceItem.Context.Options.TraceMessage += new EventHandler<TraceEvent>(connection.TraceEventHandler);
                        sourceItem.Context.Options.TraceLevel = destItem.Context.Options.TraceLevel;

                        string sid = context.GetRequestHeader("DorvoDex.sid") ?? string.Empty;

                        // Called before SyncTo, so a recent autoswap lock stops the request before
                        // any change is made.
                        autoSwap = PrepareAutoSwap(syncOptions.WhatIf, sourceItem.Context, context, out swapSlotName);
                        // SyncTo fills payloadTable and contentRootTable, and both are then
                        // written back through the connection.
                        sourceItem.SyncTo(destItem, syncOptions, payloadTable, contentRootTable, passId, sid);
                        connection.WritePayloadTable(payloadTable);
                        connection.WriteContentRootTable(contentRootTable);
                        // Consumes the rest of the request body after the sync has read what it
                        // needs.
                        DrainRequestStream(requestStream);

                        context.SetResponseStatus(200, HttpStatusCode.OK.ToString());
                        // The destination's change summary is returned in a header on every
                        // successful pass.
                        context.SetResponseHeader("DorvoDex.ChangeSummary", StreamHelper.FormatObject(destItem.Context.Summary));

                        // The completion header, the swap lock, the project id report and the
                        // completion log run only when IsSyncComplete is true.
                        if (IsSyncComplete(syncOptions.WhatIf, destItem, payloadTable, contentRootTable))
                        {
                            SetSyncCompleteHeader(context);
                            if (autoSwap)
                            {
                                WriteAutoSwapLock(swapSlotName, context, sourceItem.Context);
                            }
                            VsProjectIdReader.ReportVsProjectId(context);
                            LogDeploymentComplete(context);
                        }
                    }
                }
                catch (Exception e)
                {
                    // The converted failure is written into the connection and then rethrown, so
                    // ExecuteRequest and BeginDeploy still log it and set the status.
                    Exception failure = DeploymentStreamWriter.ToDeploymentException(context.RequiresAuthentication, e);
                    connection.WriteException(failure);
                    throw;
                }
            }
            finally
            {
                // Runs on both success and failure. The content type is set before the connection
                // is disposed onto the response stream.
                context.SetResponseHeader("Content-Type", "application/dorvodex");
                connection.Dispose(context.ResponseStream);
            }

            TraceHelper.LogInfo(LogLevel.Normal, context.AppendRequestId(new string[] {
                StringResources.TraceFinishedHandlingSyncRequest }));
            LogRequestTrace(context, StringResources.TraceFinishedHandlingSyncRequest);
        }

        /// <summary>
        /// Returns true only in secondary mode, outside WhatIf, with a non-empty
        /// WEBSITE_SWAP_SLOTNAME. A lock file younger than 120 seconds blocks the deploy with
        /// AutoSwapInProgress, and an older one is logged and deleted. For example, a lock written
        /// 30 s ago throws, while one written 300 s ago is removed and the deploy goes on.
        /// </summary>
        private static bool PrepareAutoSwap(bool whatIf, DeploymentContext deploymentContext, ProjectInfo context, out string slotName)
        {
            bool autoSwap = false;
            slotName = null;
            if (IisVersionChecks.IsSecondaryMode() && !whatIf)
            {
                slotName = Environment.GetEnvironmentVariable("WEBSITE_SWAP_SLOTNAME");
                if (!string.IsNullOrEmpty(slotName))
                {
                    FileInfo lockFile = new FileInfo(Environment.ExpandEnvironmentVariables("%HOME%\\site\\locks\\autoswap.lock"));
                    if (lockFile.Exists)
                    {
                        TimeSpan lockAge = DateTime.UtcNow - lockFile.LastWriteTimeUtc;
                        if (lockAge.TotalSeconds < 120d)
                        {
                            throw new DeployException(KeyCode.AutoSwapInProgress, StringResources.AutoSwapOperationInProgress, StringResources.AutoSwapOperationInProgress);
                        }

                        HttpContextRequest hostingServerContext = (HttpContextRequest)context;
                        TraceHelper.LogWarningEvent(hostingServerContext.SiteName, hostingServerContext.ClientAddress, StringResources.AutoSwapDeletingLockFile);
                        deploymentContext.Trace(new TraceMessage(TraceLevel.Warning, StringResources.AutoSwapDeletingLockFile));
                        try
                        {
                            // An IOException on delete becomes AutoSwapLockDeleteFailed. Other
                            // exceptions propagate unchanged.
                            lockFile.Delete();
                        }
                        catch (IOException e)
                        {
                            string message = StringFormatter.Format(StringResources.AutoSwapFailedToDeleteLockFile, new object[] { e.Message });
                            throw new DeployException(KeyCode.AutoSwapLockDeleteFailed, message, message);
                        }
                    }
                    autoSwap = true;
                }
            }
            return autoSwap;
        }

        /// <summary>
        /// True only when no payload or content-root entries were collected, at least one change
        /// was made, and the run is not WhatIf. For example, two payload entries give false, and so
        /// do zero total changes, so the completion steps are skipped in both cases.
        /// </summary>
        private static bool IsSyncComplete(bool whatIf, SyncItem destItem, IntLongMap payloadTable, ObjectIndex contentRootTable)
        {
            if (payloadTable.Count == 0 && contentRootTable.EntryCount == 0 && destItem.Context.Summary.TotalChanges > 0)
            {
                return !whatIf;
            }
            return false;
        }

        /// <summary>
        /// Creates an empty lock file, logs and traces the publish, and returns the slot, operation
        /// and deployment ids in response headers. FileMode.CreateNew throws IOException when the
        /// file already exists, and that exception becomes AutoSwapLockCreateFailed.
        /// </summary>
        private static void WriteAutoSwapLock(string slotName, ProjectInfo context, DeploymentContext deploymentContext)
        {
            string deploymentId = null;
            string operationId = null;
            string lockFilePath = Environment.ExpandEnvironmentVariables("%HOME%\\site\\locks\\autoswap.lock");
            try
            {
                using (new FileStream(lockFilePath, FileMode.CreateNew))
                {
                }
            }
            catch (IOException e)
            {
                string error = StringFormatter.Format(StringResources.AutoSwapCouldNotCreateLockFile, new object[] { e.Message });
                throw new DeployException(KeyCode.AutoSwapLockCreateFailed, error, error);
            }

            deploymentId = context.RequestHeaders["X-SITE-DEPLOYMENT-ID"] ?? string.Empty;
            // The operation id prefers the sid header, then the request id header, then an empty
            // string.
            operationId = context.RequestHeaders["DorvoDex.sid"];
            if (string.IsNullOrEmpty(operationId))
            {
                operationId = context.RequestHeaders["DorvoDex.RequestId"] ?? string.Empty;
            }

            HttpContextRequest hostingServerContext = (HttpContextRequest)context;
            string message = StringFormatter.Format(StringResources.AutoSwapPublishingComplete, new object[] { slotName, operationId, deploymentId });
            TraceHelper.LogInfoEvent(hostingServerContext.SiteName, hostingServerContext.UserName, message);
            deploymentContext.Trace(new TraceMessage(TraceLevel.Info, message));
            context.SetResponseHeader("X-MS-SWAP-SLOTNAME", slotName);
            context.SetResponseHeader("X-MS-SWAP-OPERATIONID", operationId);
            context.SetResponseHeader("X-MS-SWAP-DEPLOYMENTID", deploymentId);
        }

        /// <summary>
        /// The sync-complete header is sent only in secondary mode.
        /// </summary>
        private static void SetSyncCompleteHeader(ProjectInfo context)
        {
            if (IisVersionChecks.IsSecondaryMode())
            {
                context.SetResponseHeader("X-MS-WDEPLOY-SYNC-COMPLETE", "1");
            }
        }

        private static void LogDeploymentComplete(ProjectInfo context)
        {
            HttpContextRequest hostingServerContext = context as HttpContextRequest;
            if (hostingServerContext != null)
            {
                TraceHelper.LogInfoEvent(hostingServerContext.SiteName, hostingServerContext.UserName, StringResources.DeploymentComplete);
            }
        }

        /// <summary>
        /// Both option headers are required and are deserialized under the MaxStringLength cap.
        /// With a source item, as in SyncRequest, the object is built against that source. Without
        /// one, as in GetPackageRequest, it comes from the provider options alone.
        /// </summary>
        private static SyncItem CreateSyncItem(ProjectInfo context, SyncItem sourceItem)
        {
            string headerValue = context.GetRequestHeader("DorvoDex.BaseOptions");
            if (string.IsNullOrEmpty(headerValue))
            {
                throw new Microsoft.Web.Deployment.DeploymentException(StringResources.AgentExpectingHeader, new object[] { "DorvoDex.BaseOptions" });
            }

            bool parsed = false;
            DeploymentOptions baseOptions = (DeploymentOptions)StreamHelper.TryReadValue(headerValue, out parsed, ConnectionLimits.MaxStringLength);
            if (!parsed)
            {
                throw new DeployException(KeyCode.BadRequest, StringResources.DeserializeLargeStringError, StringResources.DeserializeLargeStringError);
            }

            headerValue = context.GetRequestHeader("DorvoDex.ProviderOptions");
            if (string.IsNullOrEmpty(headerValue))
            {
                throw new Microsoft.Web.Deployment.DeploymentException(StringResources.AgentExpectingHeader, new object[] { "DorvoDex.ProviderOptions" });
            }

            parsed = false;
            ProviderSettings providerSettings = (ProviderSettings)StreamHelper.TryReadValue(headerValue, out parsed, ConnectionLimits.MaxStringLength);
            if (!parsed)
            {
                throw new DeployException(KeyCode.BadRequest, StringResources.DeserializeLargeStringError, StringResources.DeserializeLargeStringError);
            }

            if (sourceItem != null)
            {
                return DeploymentProviderRegistry.GetObjectWithSource(providerSettings, baseOptions, sourceItem);
            }
            return DeploymentProviderRegistry.GetObjectFromProviderOptions(providerSettings, baseOptions);
        }
    }
}
