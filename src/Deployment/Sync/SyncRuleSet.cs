/*
 * Holds the rule set and flags for a sync and serializes the rules as XML text. The default
 * constructor starts from the registry's commit items. Deserialization instead rebuilds the rules
 * by replaying enable, disable, skip and replace elements against a fresh copy of the default
 * rules, and then merges in whatever defaults the stream did not mention. GetObjectData writes the
 * reverse: it writes every non-required rule, plus a disable element for each default rule missing
 * from Rules. Declared parameters are also stored as XML, while host and doNotDelete are not
 * serialized.
 */
using Microsoft.Web.Deployment;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.Serialization;
using System.Text;
using System.Xml;
using System.Xml.XPath;

namespace Deployment.Sync
{
	[Serializable]
	public class SyncRuleSet : ISerializable
	{
		private bool deleteDestination = false;
		private bool doNotDelete = false;
		private ou.ProviderCollection rules;
		private bool whatIf;

		private Callbacks.CancelCheck host;
		private qk.AccessControlList declaredParameters;
		private bool useChecksum;
		private bool appStoreEnabled = true;

		public SyncRuleSet()
		{
			this.rules = ip.DeploymentProviderRegistry.GetCommitItems();
			this.declaredParameters = new qk.AccessControlList();
		}
		protected SyncRuleSet(SerializationInfo info, StreamingContext context)
		{
			// check args
			//
			if (info == null)
				throw new ArgumentNullException("info");

			// simple properties
			//
			this.whatIf = info.GetBoolean("whatIf");
			this.useChecksum = info.GetBoolean("useChecksum");
			this.deleteDestination = info.GetBoolean("deleteDestination");
			// GetBoolean throws when the entry is absent, and any exception here is swallowed, so
			// data without appStoreEnabled reads back as true.
			try
			{
				this.appStoreEnabled = info.GetBoolean("appStoreEnabled");
			}
			catch
			{
				this.appStoreEnabled = true;
			}

			// skip/replace rules
			//
			this.rules = new ou.ProviderCollection();
			// Defaults that are handled explicitly are removed from this collection, so the merge
			// after the loop sees only the rules the stream did not settle.
			var defaultRules = SyncRuleSet.LoadDefaultRules();
			using (var transform = new StringReader(info.GetString("rules")))
			{
				using (var reader = XmlReader.Create(transform, XmlUtilities.XmlHelper.CreateSafeReaderSettings()))
				{
					var xmlDocument = new XmlDocument();
					xmlDocument.XmlResolver = null;
					xmlDocument.Load(reader);
					string ruleName;
					WebDeployment.HandlerProvider rule;
					foreach (XmlNode next in xmlDocument.DocumentElement.ChildNodes)
					{
						XmlElement xmlElement = next as XmlElement;
						if (xmlElement != null)
						{
							ruleName = xmlElement.GetAttribute("name");
							// An unknown name throws. A required rule is left in the defaults for
							// the merge. A non-required rule must be enabled or visible, or it
							// throws; it is then moved from the defaults into rules.
							if (next.Name == "enable")
							{
								if (!defaultRules.TryGet(ruleName, out rule))
								{
									throw new DeploymentException(Deployment.Resources.StringResources.UnknownRule, new object[]
									{
										ruleName
									});
								}
								if (!rule.IsRequired)
								{
									if (!rule.IsEnabled && !rule.IsVisible)
									{
										throw new DeploymentException(Deployment.Resources.StringResources.RuleCannotBeEnabled, new object[]
										{
											ruleName
										});
									}
									defaultRules.Remove(ruleName);
									this.rules.Add(rule);
								}
							}
							else if (next.Name == "disable")
							{
								// An unknown name is ignored. A required rule gets HandlerFlag set
								// and stays in the defaults. A non-required rule must be visible,
								// or it throws, and it is removed so the merge does not add it
								// back.
								WebDeployment.HandlerProvider disabledRule;
								if (defaultRules.TryGet(ruleName, out disabledRule))
								{
									if (disabledRule.IsRequired)
									{
										disabledRule.HandlerFlag = true;
									}
									else
									{
										if (!disabledRule.IsVisible)
										{
											throw new DeploymentException(Deployment.Resources.StringResources.RuleCannotBeDisabled, new object[]
											{
												ruleName
											});
										}
										defaultRules.Remove(ruleName);
									}
								}
							}
							else if (next.Name == "skip")
							{
								// Skip and replace rules are built straight from their elements,
								// and any other element name is ignored.
								this.AddSkipRule(ruleName, next.CreateNavigator());
							}
							else if (next.Name == "replace")
							{
								this.AddReplaceRule(ruleName, next.CreateNavigator());
							}
						}
					}
				}
			}
			// Required rules are added when enabled and removed when not. Non-required rules are
			// added only when they are enabled and hidden. A visible default that the stream never
			// named therefore stays out, which matches GetObjectData writing an enable element for
			// each visible rule it holds.
			foreach (WebDeployment.HandlerProvider current in defaultRules)
			{
				if (current.IsRequired)
				{
					if (current.IsEnabled)
					{
						this.rules.Add(current);
					}
					else
					{
						if (this.rules.Contains(current.ProviderName))
						{
							this.rules.Remove(current.ProviderName);
						}
					}
				}
				else
				{
					if (current.IsEnabled && !current.IsVisible)
					{
						this.rules.Add(current);
					}
				}
			}

			// declared parameters
			//
			this.declaredParameters = new qk.AccessControlList();
			using (var transform = new StringReader(info.GetString("declaredParameters")))
			{
				using (var reader = XmlReader.Create(transform, XmlUtilities.XmlHelper.CreateSafeReaderSettings()))
				{
					var xMLDoc = new XmlDocument();
					xMLDoc.XmlResolver = null;
					xMLDoc.Load(reader);
					this.declaredParameters.AddParameters(xMLDoc.CreateNavigator(), "Remote");
				}
			}
		}
		private void AddReplaceRule(string ruleName, XPathNavigator navigator)
		{
			WebDeployment.HandlerProvider item = new ConnectionProviders.ConnectionProvider(ruleName, navigator);
			this.rules.Add(item);
		}
		private void AddDoNotDeleteRule()
		{
			this.rules.Add(new WebDeployment.HandlerProvider("DoNotDeleteRule", new xo.DoNotDeleteRule()));
		}
		private void AddSkipRule(string ruleName, System.Xml.XPath.XPathNavigator navigator)
		{
			WebDeployment.HandlerProvider item = new rn.SkipRule(ruleName, navigator);
			this.rules.Add(item);
		}

		public ou.ProviderCollection Rules
		{
			get
			{
				return this.rules;
			}
		}

		/// <summary>
		/// Required rules are never written as elements, so their state on reading comes only from
		/// the defaults and from disable elements. Each skip or replace handler writes its own
		/// content into its element.
		/// </summary>
		[System.Security.SecurityCritical]
		public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			// check args
			//
			if (info == null)
				throw new ArgumentNullException("info");

			// record assembly info
			//
			info.AssemblyName = "Microsoft.web.deployment, Version=7.1.0.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35";

			// simple data
			//
			info.AddValue("whatIf", this.WhatIf);
			info.AddValue("useChecksum", this.UseChecksum);
			info.AddValue("deleteDestination", this.DeleteDestination);
			info.AddValue("appStoreEnabled", this.AppStoreEnabled);

			// skip/replace rules
			//
			XmlDocument doc = new XmlDocument();
			doc.XmlResolver = null;
			XmlElement rootElement = doc.CreateElement("rules");
			foreach (var rule in this.Rules)
			{
				XmlElement ruleElement;
				if (!rule.IsRequired)
				{
					if (rule is rn.SkipRule)
					{
						ruleElement = doc.CreateElement("skip");
						((me.ReplaceRuleWriter)rule.Handler).WriteTo(ruleElement);
					}
					else if (rule is ConnectionProviders.ConnectionProvider)
					{
						ruleElement = doc.CreateElement("replace");
						((yj.SkipRuleWriter)rule.Handler).WriteTo(ruleElement);
					}
					else
					{
						ruleElement = doc.CreateElement("enable");
					}

					// serialize rule to element
					//
					ruleElement.SetAttribute("name", rule.ProviderName);
					rootElement.AppendChild(ruleElement);
				}
			}

			// disable tracked rules
			//
			foreach (var rule in LoadDefaultRules())
			{
				if (!this.Rules.Contains(rule.ProviderName))
				{
					//
					// Disabled rule
					//
					var disableElement = doc.CreateElement("disable");
					disableElement.SetAttribute("name", rule.ProviderName);
					rootElement.AppendChild(disableElement);
				}
			}
			doc.AppendChild(rootElement);
			info.AddValue("rules", doc.OuterXml);

			// now write the declared parameters
			//
			using (var writer = new StringWriter(CultureInfo.InvariantCulture))
			{
				this.declaredParameters.CreateNavigator().WriteSubtree(new XmlTextWriter(writer));
				info.AddValue("declaredParameters", writer.ToString());
			}
		}
		public bool AppStoreEnabled
		{
			get
			{
				return this.appStoreEnabled;
			}
			set
			{
				this.appStoreEnabled = value;
			}
		}
		public bool WhatIf
		{
			get
			{
				return this.whatIf;
			}
			set
			{
				this.whatIf = value;
			}
		}
		public bool DoNotDelete
		{
			get
			{
				return this.doNotDelete;
			}
			set
			{
				// Rules change only on an actual transition, so setting true twice adds
				// DoNotDeleteRule once, and setting false while already false removes nothing.
				if (!this.doNotDelete & value)
				{
					this.AddDoNotDeleteRule();
				}
				else
				{
					if (this.doNotDelete && !value)
					{
						this.rules.Remove("DoNotDeleteRule");
					}
				}
				this.doNotDelete = value;
			}
		}
		public Callbacks.CancelCheck Host
		{
			get
			{
				return this.host;
			}
			set
			{
				this.host = value;
			}
		}
		public qk.AccessControlList DeclaredParameters
		{
			get
			{
				// The field is recreated when null, so callers always receive a list.
				if (this.declaredParameters == null)
				{
					this.declaredParameters = new qk.AccessControlList();
				}
				return this.declaredParameters;
			}
		}
		/// <summary>
		/// Both the deserializing constructor and GetObjectData measure the serialized rule set
		/// against this collection.
		/// </summary>
		public static ou.ProviderCollection LoadDefaultRules()
		{
			return ip.DeploymentProviderRegistry.CreateRulesCollection();
		}
		public bool UseChecksum
		{
			get
			{
				return this.useChecksum;
			}
			set
			{
				this.useChecksum = value;
			}
		}
		public bool DeleteDestination
		{
			get
			{
				return this.deleteDestination;
			}
			set
			{
				this.deleteDestination = value;
			}
		}

		private ParameterOptions parameterOptions = new ParameterOptions();

		/// <summary>
		/// How the sync treats parameters; not serialized, so a remote sync uses the defaults.
		/// </summary>
		public ParameterOptions ParameterOptions
		{
			get
			{
				return this.parameterOptions;
			}
		}
	}
}
