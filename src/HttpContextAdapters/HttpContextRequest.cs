/*
 * Adapts an ASP.NET HttpContext to the request and response surface the base class expects. Query
 * string values, headers, method, timestamp, client address, user and the input stream are read
 * from the context, and status, headers and body go to its response. Whether authentication is
 * needed comes from connection-limit switches first, then from the user's role and whether the
 * request is local. The worker request is fetched lazily from the context as a service, cached,
 * and used only when raw streaming is off.
 */
namespace HttpContextAdapters
{
	using System;
	using System.Collections.Generic;
	using System.Collections.Specialized;
	using System.IO;
	using System.Net;
	using System.Security.Principal;
	using System.Text;
	using System.Web;

	class HttpContextRequest : wa.ProjectInfo
	{
		private HttpWorkerRequest workerRequest;
		private HttpContext context;

		public HttpContextRequest(HttpContext ctx)
		{
			context = ctx;
		}
#region Overridables
		/// <summary>
		/// we turns off handler /test if the website url does not contain the site query string.
		/// </summary>
		public override bool HasNoSite
		{
			get
			{
				return String.IsNullOrEmpty(SiteName);
			}
		}
		public override bool RequiresAuthentication
		{
			get
			{
				// DisableAuthentication is checked first, so it wins when both switches are set.
				// IgnoreAdminOrLocal forces authentication even for administrators and local
				// clients.
				if (TestWithoutAuth)
				{
					return false;
				}
				if (TestWithValidation)
				{
					return true;
				}
				// administrators and local requests, i.e. the client has logged onto this box,
				// are not authenticated
				if (IsAdministratorRole(CurrentUser) || context.Request.IsLocal)
				{
					return false;
				}
				return true;
			}
		}
		public override DateTime RequestTimestamp
		{
			get
			{
				return context.Timestamp;
			}
		}
		public string SiteName
		{
			get
			{
				return context.Request.QueryString["Site"];
			}
		}
		public string AppName
		{
			get
			{
				return context.Request.QueryString["App"];
			}
		}
		public override string RequestMethod
		{
			get
			{
				return context.Request.HttpMethod;
			}
		}
		public override string QueryText
		{
			get
			{
				return context.Request.QueryString.ToString();
			}
		}
		protected override IPrincipal CurrentUser
		{
			get { return context.User; }
		}

		/// <summary>
		/// Decodes a Basic credential. The trimmed header is split on whitespace, the second token
		/// is base64-decoded as UTF-8, and the text is cut at the first colon, so a decoded
		/// "user:secret" gives "user". A non-Basic scheme, a header with one token, or invalid
		/// base64 leaves the empty string, because every failure is swallowed.
		/// </summary>
		protected override string GetUserNameFromAuthHeader()
		{
			string userName = String.Empty;
			try
			{
				string authHeader = RequestHeaders["Authorization"];
				if (!String.IsNullOrEmpty(authHeader))
				{
					string[] authHeaderValues = authHeader.Trim().Split();
					if (authHeaderValues.Length >= 2 && String.Equals(authHeaderValues[0], "Basic", StringComparison.OrdinalIgnoreCase))
					{
						userName = Encoding.UTF8.GetString(Convert.FromBase64String(authHeaderValues[1]));
						userName = userName.Remove(userName.IndexOf(':'));
					}
				}
			}
			catch { }
			return userName ?? String.Empty;
		}
		public override string GetRequestHeader(string headerName)
		{
			return context.Request.Headers[headerName];
		}
		
		public override Stream GetRequestStream()
		{
			// With raw streaming on, the ASP.NET input stream is handed out directly. Otherwise
			// the body is read through the worker request obtained from RequestServices.
			if (EnableStreaming)
			{
				return context.Request.InputStream;
			}
			return new App.Hosting2.PreloadedBodyStream(RequestServices);
		}

		public override void SetResponseStatus(int statusCode, string statusDescription)
		{
			context.Response.StatusCode = statusCode;
			context.Response.StatusDescription = statusDescription;
		}

		/// <summary> 
		/// it is caller's reposiblity to close the stream
		/// </summary>
		public override Stream ResponseStream
		{
			get
			{
				return context.Response.OutputStream;
			}
		}

		public override void SetResponseHeader(string headerName, string headerValue)
		{
			// The name is compared ignoring case, so "content-type" also takes the ContentType
			// path.
			if (String.Equals(headerName, "Content-Type", StringComparison.OrdinalIgnoreCase))
			{
				context.Response.ContentType = headerValue;
				// it seems we need both, why?
				context.Response.Headers.Add(headerName, headerValue);
				return;
			}
			context.Response.Headers.Add(headerName, headerValue);
		}
	
#endregion

		/// <summary>
		/// Fetched once from the context through IServiceProvider and cached in workerRequest, so
		/// every later call reuses the same object.
		/// </summary>
		private HttpWorkerRequest RequestServices
		{
			get
			{
				if (this.workerRequest == null)
				{
					IServiceProvider isp = context;
					this.workerRequest = (HttpWorkerRequest)isp.GetService(typeof(HttpWorkerRequest));
				}
				return this.workerRequest;
			}
		}
		public override NameValueCollection RequestHeaders
		{
			get { return context.Request.Headers; }
		}
		public override string ClientAddress
		{
			get { return context.Request.UserHostAddress; }
		}
		/// <summary>
		/// Only a WindowsPrincipal can count as an administrator. Any other principal, or null,
		/// gives false.
		/// </summary>
		private static bool IsAdministratorRole(IPrincipal ip)
		{
			if (ip is WindowsPrincipal && ((WindowsPrincipal)ip).IsInRole(WindowsBuiltInRole.Administrator))
			{
				return true;
			}
			return false;
		}
		// will check this flag just before the request is processed and authenticated
		private static bool TestWithValidation
		{
			get { return a.ConnectionLimits.IgnoreAdminOrLocal; }
		}
		private static bool TestWithoutAuth
		{
			get { return a.ConnectionLimits.DisableAuthentication; }
		}
		private static bool EnableStreaming
		{
			get { return a.ConnectionLimits.EnableRawRequestStream; }
		}
	}
}
