/*
 * Holds the settings for one deployment: the agent endpoint with its server, credentials and
 * trust, along with retries, tracing, link extensions, skip directives and per-provider default
 * settings. Serialization keeps only part of this. It stores retry values, ACLs, the encrypt
 * password, the trace level, the names of disabled link extensions, the skip directives, and the
 * defaults as three parallel string arrays, and the protected constructor reads them back in the
 * same shape. Everything else, including the endpoint and credentials, comes back at its default.
 * WriteTrace filters each event by TraceLevel, forwards it to DeploymentTracing and then raises
 * TraceMessage.
 */
using Microsoft.Web.Deployment;
using Microsoft.Web.Hosting;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Runtime.Serialization;
using System.Text;

namespace Deployment.Options
{
	[Serializable]
	public partial class DeploymentOptions : ISerializable
	{
		private Deployment.Agent.AgentEndpoint endpoint = new Deployment.Agent.AgentEndpoint();
		/// <summary>
		/// Left unset, TraceEnabled reads as true; the setter is the only way to make it false.
		/// </summary>
		private Nullable<bool> traceEnabled;
		private bool includeAcls;
		private string encryptPassword;
		private bool ignoreErrors;
		private string targetPath;
		private string logFilePath;
		private CookieCollection cookies;
		private App.Extensions.Links.LinkExtensionCollection linkExtensions = ip.DeploymentProviderRegistry.CreateLinkExtensions();
		private SkipDirectives2.SkipDirectiveCollection skipDirectives = ip.DeploymentProviderRegistry.CreateSkipDirectives();
		/// <summary>
		/// Keys ignore case, so "FilePath" and "filePath" share one settings collection.
		/// </summary>
		private Dictionary<string, SettingsCollections.SettingsCollection> defaults = new Dictionary<string, SettingsCollections.SettingsCollection>(StringComparer.OrdinalIgnoreCase);
		private ServerConfiguration.ConfigurationPaths extraParameters = new ServerConfiguration.ConfigurationPaths();
		private string authenticationType = "NTLM";
		private System.Diagnostics.TraceLevel traceLevel = System.Diagnostics.TraceLevel.Info;
		private int retryAttempts = 5;
		private int retryInterval = 1000;

		/// <summary>
		/// Read once, when the object is constructed.
		/// </summary>
		private bool enableDiagnostics = hh.DiagnosticsSettings.IsEnabled();

		public DeploymentOptions()
		{
		}
		public DeploymentOptions(ed.ProviderOptionsSource source) : this()
		{
			this.ServerUrl = source.ServerUrl;
			this.AuthenticationType = source.AuthenticationType;
			this.Password = source.Password;
			this.UserName = source.UserName;
			this.LogFilePath = source.LogFilePath;
			// AllowUntrusted becomes true only when TrustMode equals SetParam.
			this.AllowUntrusted = source.TrustMode == ResultCodes.ResultCode.SetParam;
		}
		/// <summary>
		/// Field initializers still run, so every member not read below keeps its default value:
		/// the endpoint, server URL, credentials, cookies, target and log paths, ignoreErrors,
		/// traceEnabled and enableDiagnostics.
		/// </summary>
		protected DeploymentOptions(SerializationInfo info, StreamingContext context) : this()
		{
			// check args
			//
			if (info == null)
				throw new ArgumentNullException("info");

			// read sync options
			//
			this.retryAttempts = info.GetInt32("attempts");
			this.retryInterval = info.GetInt32("interval");
			this.includeAcls = info.GetBoolean("includeAcls");
			this.encryptPassword = info.GetString("encryptPassword");
			this.traceLevel = ((System.Diagnostics.TraceLevel)info.GetValue("traceLevel", typeof(System.Diagnostics.TraceLevel)));

			// read link extensions
			//
			string[] linkExtensionNames = ((string[])info.GetValue("linkExtensions", typeof(string[])));
			// Every extension is re-enabled first, and then only the names in the stored list are
			// disabled, so the result matches the stored list exactly; names with no matching
			// extension are ignored.
			foreach (SyncProviders.SyncProviderBase current in this.linkExtensions)
			{
				current.DisableLink = false;
			}
			string[] array = linkExtensionNames;
			for (int i = 0; i < array.Length; i++)
			{
				string name = array[i];
				SyncProviders.SyncProviderBase extension;
				if (this.linkExtensions.TryGetExtension(name, out extension))
				{
					extension.DisableLink = true;
				}
			}

			// read skip directives
			//
			this.skipDirectives = ((SkipDirectives2.SkipDirectiveCollection)info.GetValue("skipDirectives", typeof(SkipDirectives2.SkipDirectiveCollection)));

			// Read defaults 
			//
			string[] providerNames = ((string[])info.GetValue("defaultsProviderNames", typeof(string[])));
			string[] settingNames = ((string[])info.GetValue("defaultsSettingNames", typeof(string[])));
			string[] settingValues = ((string[])info.GetValue("defaultsSettingValues", typeof(string[])));
			// The three arrays are indexed together. The values come back as the strings that
			// GetObjectData wrote, so a default of the int 5 is restored as "5".
			for (int j = 0; j < providerNames.Length; j++)
			{
				this.SetDefaultSetting(providerNames[j], settingNames[j], settingValues[j]);
			}
		}
		[System.Security.SecurityCritical]
		public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			// check args
			//
			if (info == null)
				throw new ArgumentNullException("info");
			// Records the assembly that the deserializer should load this type from.
			info.AssemblyName = "Microsoft.web.deployment, Version=7.1.0.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35";

			// record sync options
			//
			info.AddValue("attempts", this.retryAttempts);
			info.AddValue("interval", this.retryInterval);
			info.AddValue("includeAcls", this.includeAcls);
			info.AddValue("encryptPassword", this.encryptPassword);
			info.AddValue("traceLevel", this.traceLevel);

			// record link extensions
			//
			List<string> list = new List<string>();
			// Only disabled extensions are recorded; the reading constructor treats every
			// extension not in the list as enabled.
			foreach (SyncProviders.SyncProviderBase extension in this.linkExtensions)
			{
				if (extension.DisableLink)
				{
					list.Add(extension.ProviderName);
				}
			}
			info.AddValue("linkExtensions", list.ToArray());

			// record skip directives
			//
			info.AddValue("skipDirectives", this.skipDirectives);

			// Record defaults
			//
			List<string> list2 = new List<string>();
			List<string> list3 = new List<string>();
			List<string> list4 = new List<string>();
			// DefaultSettings yields only settings with a non-null value, so a null default is not
			// serialized, and every value is written through ToString.
			foreach (mf.ComponentSetting current in this.DefaultSettings)
			{
				list2.Add(current.Provider.Name);
				list3.Add(current.Name);
				list4.Add(current.Value.ToString());
			}
			info.AddValue("defaultsProviderNames", list2.ToArray());
			info.AddValue("defaultsSettingNames", list3.ToArray());
			info.AddValue("defaultsSettingValues", list4.ToArray());
		}
		/// <summary>
		/// Returns the live endpoint, so changes made through it show up in ServerUrl, UserName,
		/// Password, Domain and AllowUntrusted.
		/// </summary>
		internal Deployment.Agent.AgentEndpoint ProviderSettings
		{
			get
			{
				return this.endpoint;
			}
		}
		public string ServerUrl
		{
			get
			{
				return this.endpoint.ServerUrl;
			}
			set
			{
				this.endpoint.ServerUrl = value;
			}
		}
		/// <summary>
		/// UserName is stored in the endpoint's LocalPath, Password in RemotePath and Domain in
		/// SourcePath.
		/// </summary>
		public string UserName
		{
			get
			{
				return this.endpoint.LocalPath;
			}
			set
			{
				this.endpoint.LocalPath = value;
			}
		}
		public string Password
		{
			get
			{
				return this.endpoint.RemotePath;
			}
			set
			{
				this.endpoint.RemotePath = value;
			}
		}
		internal string LogFilePath
		{
			get
			{
				return this.logFilePath;
			}
			set
			{
				this.logFilePath = value;
			}
		}
		public string Domain
		{
			get
			{
				return this.endpoint.SourcePath;
			}
			set
			{
				this.endpoint.SourcePath = value;
			}
		}
		public string TargetPath
		{
			get
			{
				return this.targetPath;
			}
			set
			{
				this.targetPath = value;
			}
		}
		public bool AllowUntrusted
		{
			get
			{
				return this.endpoint.AllowRemote;
			}
			set
			{
				this.endpoint.AllowRemote = value;
			}
		}
		public bool IncludeAcls
		{
			get
			{
				return this.includeAcls;
			}
			set
			{
				this.includeAcls = value;
			}
		}
		public bool TraceEnabled
		{
			get
			{
				if (this.traceEnabled.HasValue)
				{
					return this.traceEnabled.Value;
				}
				return true;
			}
			set
			{
				this.traceEnabled = new Nullable<bool>(value);
			}
		}
		public bool EnableDiagnostics
		{
			get
			{
				return this.enableDiagnostics;
			}
			set
			{
				this.enableDiagnostics = value;
			}
		}
		public string EncryptPassword
		{
			get
			{
				return this.encryptPassword;
			}
			set
			{
				this.encryptPassword = value;
			}
		}
		public string AuthenticationType
		{
			get
			{
				return this.authenticationType;
			}
			set
			{
				this.authenticationType = value;
			}
		}
		public int RetryInterval
		{
			get
			{
				return this.retryInterval;
			}
			set
			{
				// Zero is allowed and only negatives throw; the error reports the range 0 to
				// int.MaxValue.
				if (value < 0)
				{
					throw new DeploymentException(Deployment.Resources.StringResources.InvalidValueForSetting, new object[]
					{
						value,
						"RetryInterval",
						0,
						int.MaxValue
					});
				}
				this.retryInterval = value;
			}
		}
		public int RetryAttempts
		{
			get
			{
				return this.retryAttempts;
			}
			set
			{
				if (value < 0)
				{
					throw new DeploymentException(Deployment.Resources.StringResources.InvalidValueForSetting, new object[]
					{
						value,
						"RetryAttempts",
						0,
						int.MaxValue
					});
				}
				this.retryAttempts = value;
			}
		}
		public ServerConfiguration.ConfigurationPaths ExtraParameters
		{
			get
			{
				return this.extraParameters;
			}
		}
		public IEnumerable<SyncProviders.SyncProviderBase> LinkExtensions
		{
			get
			{
				return this.linkExtensions;
			}
		}
		public bool IgnoreErrors
		{
			get
			{
				return this.ignoreErrors;
			}
			set
			{
				this.ignoreErrors = value;
			}
		}
		internal CookieCollection Cookies
		{
			get
			{
				return this.cookies;
			}
			set
			{
				this.cookies = value;
			}
		}
		public SkipDirectives2.SkipDirectiveCollection SkipDirectives
		{
			get
			{
				return this.skipDirectives;
			}
		}
		public void AddFileObject(string objectName)
		{
			this.AddObjectWithPath("filePath", objectName);
		}
		public void AddDirectoryObject(string objectName)
		{
			this.AddObjectWithPath("dirPath", objectName);
		}
		public void AddObjectWithPath(string objectName, string absolutePath)
		{
			SkipRules.SkipDirectiveSet directive = new SkipRules.SkipDirectiveSet(SkipDirectives.NextAutogeneratedName);
			directive.AddRule(new la.ObjectAttribute("objectName", objectName));
			if (!string.IsNullOrEmpty(absolutePath))
			{
				directive.AddRule(new la.ObjectAttribute("absolutePath", absolutePath));
			}
			this.SkipDirectives.Add(directive);
		}
		/// <summary>
		/// A non-empty path goes through StripPassword before it is stored in the directive.
		/// </summary>
		public void AddResolvedObject(string objectName, string relativePath)
		{
			string absolutePath = relativePath;
			if (!string.IsNullOrEmpty(absolutePath))
			{
				absolutePath = ConnectionStrings2.ConnectionStringHelper.StripPassword(relativePath);
			}
			this.AddObjectWithPath(objectName, absolutePath);
		}
		/// <summary>
		/// Off never passes the filter. Other levels pass when they are at or below TraceLevel in
		/// the order Error &lt; Warning &lt; Info &lt; Verbose. For example, with TraceLevel
		/// Warning an Info event is dropped entirely, including the TraceMessage event. Info and
		/// Verbose are not forwarded when IsKindOne or IsKindTwo is true, but they still raise
		/// TraceMessage.
		/// </summary>
		internal void WriteTrace(Tracing3.TraceEvent e)
		{
			if (e.Level != System.Diagnostics.TraceLevel.Off && e.Level <= this.TraceLevel)
			{
				if (e.Level == System.Diagnostics.TraceLevel.Error)
				{
					string id = e.Message;
					Keys.KeyCode error = Keys.KeyCode.Error;
					DeploymentTracing.TraceForwarder.WriteError(id, error.ToString(), this.UserName, this.LogFilePath);
				}
				else
				{
					if (e.Level == System.Diagnostics.TraceLevel.Warning)
					{
						DeploymentTracing.TraceForwarder.WriteWarning(e.Message, this.UserName, this.LogFilePath);
					}
					else
					{
						if (e.Level == System.Diagnostics.TraceLevel.Info)
						{
							if (!DeploymentTracing.TraceForwarder.IsKindOne() && !DeploymentTracing.TraceForwarder.IsKindTwo())
							{
								DeploymentTracing.TraceForwarder.WriteInfo(e.Message, this.UserName, this.LogFilePath);
							}
						}
						else
						{
							if (e.Level == System.Diagnostics.TraceLevel.Verbose)
							{
								if (!DeploymentTracing.TraceForwarder.IsKindOne() && !DeploymentTracing.TraceForwarder.IsKindTwo())
								{
									DeploymentTracing.TraceForwarder.WriteVerbose(e.Message, this.UserName, this.LogFilePath);
								}
							}
						}
					}
				}
				// The handler is copied first so that an unsubscribe between the null check and
				// the call cannot leave it null.
				EventHandler<Tracing3.TraceEvent> eventHandler = this.TraceMessage;
				if (eventHandler != null)
				{
					eventHandler(this, e);
				}
			}
		}
		public System.Diagnostics.TraceLevel TraceLevel
		{
			get
			{
				return this.traceLevel;
			}
			set
			{
				this.traceLevel = value;
			}
		}
		public event EventHandler<Tracing3.TraceEvent> TraceMessage;
		/// <summary>
		/// The provider's collection is created on first use, and then the named setting's value is
		/// overwritten, so a repeated call keeps only the last value.
		/// </summary>
		public void SetDefaultSetting(string providerName, string settingName, object settingValue)
		{
			if (string.IsNullOrEmpty(providerName))
			{
				throw new DeploymentException(Deployment.Resources.StringResources.ProviderMustNotBeNull);
			}
			if (string.IsNullOrEmpty(settingName))
			{
				throw new DeploymentException(Deployment.Resources.StringResources.NameMustNotBeNull);
			}
			SettingsCollections.SettingsCollection settings;
			if (!this.defaults.TryGetValue(providerName, out settings))
			{
				settings = new SettingsCollections.SettingsCollection(providerName);
				this.defaults.Add(settings.Provider.Name, settings);
			}
			settings[settingName].Value = settingValue;
		}
		internal bool TryGetDefault(string providerName, out SettingsCollections.SettingsCollection settings)
		{
			return this.defaults.TryGetValue(providerName, out settings);
		}
		/// <summary>
		/// Every default setting that holds a value, provider by provider.
		/// </summary>
		internal IEnumerable<mf.ComponentSetting> DefaultSettings
		{
			// This runs over the live dictionary, so adding a provider's defaults while the
			// results are being enumerated makes the enumerator throw InvalidOperationException.
			get
			{
				foreach (SettingsCollections.SettingsCollection settings in this.defaults.Values)
				{
					foreach (mf.ComponentSetting setting in settings)
					{
						if (setting.Value != null)
						{
							yield return setting;
						}
					}
				}
			}
		}
	}
}
