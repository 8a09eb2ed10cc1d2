/*
 * Implements the getSystemInfo operation, which returns an XPath navigator over system
 * information. It uses the package's navigator when there is one, then a navigator cached on the
 * SyncItem. Only when neither exists does it build one from a systemInfo provider and cache it.
 */
using Microsoft.Web.Deployment;
using System.Xml.XPath;

namespace Deployment.Operations
{
	[zz.OperationAttribute]
	internal class SystemInfoOperation : fn.ExtensionMethodBase
	{
		public override string Name
		{
			get
			{
				return "getSystemInfo";
			}
		}
		public override object Invoke(fy.SyncItem methodContext, params object[] args)
		{
			XPathNavigator xPathNavigator = null;
			if (methodContext.Package != null)
			{
				xPathNavigator = methodContext.Package.Navigator;
			}
			if (xPathNavigator == null)
			{
				xPathNavigator = (XPathNavigator)methodContext.GetCachedValue("SystemInfoObject");
				if (xPathNavigator == null)
				{
					bool value;
					// showConnectionData is set only when the first argument is a boxed true. This
					// happens only on the first build, because later calls return the cached
					// navigator whatever they pass.
					if (args != null && args.Length != 0 && args[0].GetType() == typeof(bool) && (bool)args[0])
					{
						value = true;
					}
					else
					{
						value = false;
					}
					Deployment.Settings.ProviderSettings settings = new Deployment.Settings.ProviderSettings("systemInfo");
					mf.ComponentSetting setting;
					if (settings.Components.TryGetItem("showConnectionData", out setting))
					{
						setting.Value = value;
					}
					xPathNavigator = ip.DeploymentProviderRegistry.GetObjectFromSettings(settings, methodContext.Context).CreateNavigator();
					methodContext.SetCachedValue("SystemInfoObject", xPathNavigator);
				}
			}
			// A clone is returned so that callers who move their navigator do not move the cached
			// one.
			return xPathNavigator.Clone();
		}
		public override string Description
		{
			get
			{
				return Deployment.Resources.StringResources.GetSystemInfoMethodDescription;
			}
		}
		public override string HelpText
		{
			get
			{
				return Deployment.Resources.StringResources.MethodFriendlyNameGetSystemInfo;
			}
		}
	}
}
