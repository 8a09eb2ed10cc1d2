/*
 * Describes a provider argument tied to a parameter name and a provider kind. It is built either
 * from plain values or from a resource element's parameterName, defaultValue, deploymentProvider
 * and id attributes. TryGetParamValue looks the parameter up in a ConfigFileTransaction. IsEqual
 * treats two arguments as equal when kind and parameter name match, ignoring case, Name and value.
 */
using System;
using System.Collections.Generic;
using Deployment.Settings;
using Limits;
using pb;
using wp;

namespace Deployment.Providers.DeploymentProvider
{
    /// <summary>
    /// Provider argument whose value comes from a named parameter.
    /// </summary>
    public class DeploymentProviderArgument : ProviderInfo
    {
        internal const string DeploymentProviderName = "deploymentProvider";
        private const string DefaultValueName = "defaultValue";
        private TimeoutLimit providerKind;
        private string paramName;
        private string paramValue;

        /// <summary>
        /// The base receives the parameter name as Name; the resource constructor then overwrites
        /// it with the id.
        /// </summary>
        internal DeploymentProviderArgument(string name, string value, TimeoutLimit provider)
            : base(name, zs.ResourceType.PackageFile)
        {
            paramName = name;
            paramValue = value;
            providerKind = provider;
        }

        /// <summary>
        /// A PackageFile resource of discovery.xml: its id, parameterName, defaultValue and
        /// deploymentProvider.
        /// </summary>
        internal DeploymentProviderArgument(System.Xml.XPath.XPathNavigator resource)
            : this(resource.GetAttribute("parameterName", string.Empty), resource.GetAttribute(DefaultValueName, string.Empty),
                   DeployUtilities.ProviderUtilities.ParseProviderKindOrDefault(resource.GetAttribute(DeploymentProviderName, string.Empty)))
        {
            // XPathNavigator.GetAttribute returns an empty string for a missing attribute, so a
            // resource without an id gets an empty Name.
            Name = resource.GetAttribute("id", string.Empty);
        }

        internal bool TryGetParamValue(ConfigFileTransaction transaction, out ProviderSettings settings)
        {
            ParameterEntry entry;
            // Fails when there is no transaction, the parameter name is empty, no entry is found,
            // or the entry has no settings.
            if (transaction != null && !string.IsNullOrEmpty(ParamName) && transaction.TryGetWebItem(ParamName, out entry) && entry.Settings != null)
            {
                settings = entry.Settings;
                return true;
            }
            settings = null;
            return false;
        }

        internal override bool IsEqual(ProviderInfo other)
        {
            DeploymentProviderArgument argument = other as DeploymentProviderArgument;
            // For example, with equal kinds, names AppPath and apppath compare equal whatever
            // their values.
            if (argument != null && argument.ProviderKind == ProviderKind && string.Equals(argument.ParamName, ParamName, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            return false;
        }

        internal TimeoutLimit ProviderKind
        {
            get { return providerKind; }
            set { providerKind = value; }
        }

        internal override List<string> GetParamList()
        {
            // Always a one-element list holding the parameter name.
            List<string> paramList = new List<string>();
            paramList.Add(paramName);
            return paramList;
        }

        internal string ParamName
        {
            get { return paramName; }
            set { paramName = value; }
        }

        internal string ParamValue
        {
            get { return paramValue; }
            set { paramValue = value; }
        }
    }
}
