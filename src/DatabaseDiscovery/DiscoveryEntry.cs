/*
 * Represents a database discovery parameter: its name, default value, target provider kind,
 * discovery type, connection-string details and its list of source entries. Entries are built in
 * code, copied from another entry, or parsed from an XML element whose attributes set the fields
 * and whose "source" child elements become DatabaseSource objects. Parsing rejects an entry with
 * no parameter name or with a provider kind that the registry does not report as a database
 * provider. Once built, IsEqual compares entries, FindSource looks up a source by name, and
 * GetParamList returns the parameter name followed by every source name.
 */
namespace DatabaseDiscovery
{
    using System;
    using System.Collections.Generic;
    using System.Web.Configuration;
    using System.Web.Security;
    using System.Xml.XPath;
    using Microsoft.Web.Deployment;
    using Deployment.Providers;
    using Deployment.Providers.DeploymentProvider;
    using Deployment.Resources;
    using DeployUtilities;
    using Limits;
    using Markers2;
    using SqlDatabases;
    using en;
    using hz;
    using ip;
    using rk;
    using vr;

    public class DiscoveryEntry : DeploymentProviderArgument
    {
        private const string DiscoveryTypeAttrib = "discoveryType";
        private const string ConStrNameAttrib = "connectionStringName";
        private const string DefaultValueAttrib = "defaultValue";
        private const string ProviderNameAttrib = "providerName";

        private DeployOptions _syncOption;
        private String _pxConnectionString;
        private String _pxScript;
        private String _pxFinalScript;

        private String _pxWebConfigkey;
        private String _pxConnStringName;
        private String _pxProviderName;
        /// <summary>
        /// Set from the "ignore" attribute; only a case-insensitive "true" turns it on.
        /// </summary>
        private bool _ignore;
        private Marker _discoveryType;
        /// <summary>
        /// Ordered source entries; the XML constructor fills it from "source" child elements, and
        /// the copy constructor shares the same list instance with the entry it copies.
        /// </summary>
        private List<DatabaseSource> _sourceValues;

        internal DiscoveryEntry(Marker discoveryType, string name, string defaultValue, List<DatabaseSource> sourceValues, TimeoutLimit provider)
            : base(name, defaultValue, provider)
        {
            _discoveryType = discoveryType;
            _sourceValues = sourceValues;
            _pxConnectionString = String.Empty;
            _pxWebConfigkey = String.Empty;
            _pxWebConfigkey = String.Empty;

            _syncOption = DeployOptions.UseProviderDefault;
        }

        /// <summary>
        /// The name argument goes into ElementId, not the parameter name; the base receives
        /// ProviderUtilities.UniqueParameterName and an empty default value.
        /// </summary>
        public DiscoveryEntry(String name, String connectionStringName, String providerName, TimeoutLimit provider)
            : base(ProviderUtilities.UniqueParameterName, String.Empty, provider)
        {
            _pxConnectionString = name;
            this.ConnectionStringName = connectionStringName;
            this.ProviderKind = provider;
            this.ProviderName = providerName;

            _syncOption = DeployOptions.UseProviderDefault;
        }

        public DiscoveryEntry(String name) : this(name, String.Empty, String.Empty, TimeoutLimit.NotSpecified)
        {}

        public DiscoveryEntry(String name, TimeoutLimit provider) : this(name, String.Empty, String.Empty, provider)
        { }

        public TimeoutLimit ProviderType
        {
            get { return ProviderKind; }
        }

        /// <summary>
        /// Copies the base values plus the listed properties; the sources list is shared by
        /// reference, so adding to one entry's Sources also changes the other's.
        /// </summary>
        public DiscoveryEntry(DiscoveryEntry other)
            : base(other.ParamName, other.ParamValue, other.ProviderKind)
        {
            DisplayName = other.DisplayName;
            ProviderKey = other.ProviderKey;
            ElementId = other.ElementId;
            ProviderName = other.ProviderName;

            _sourceValues = other._sourceValues;
            ConnectionStringName = other.ConnectionStringName;
            _discoveryType = other.DiscoveryType;
            _syncOption = other.DiscoveryMode;
        }

        /// <summary>
        /// Expects the navigator on the parameter element; it walks the attributes first, then the
        /// element's children, and the navigator is left moved afterwards.
        /// </summary>
        internal DiscoveryEntry(System.Xml.XPath.XPathNavigator parameter)
            : base(String.Empty, String.Empty, TimeoutLimit.NotSpecified)
        {
            // Attribute names are matched case-insensitively; unrecognised attributes are skipped
            // without error.
            if (parameter.MoveToFirstAttribute())
                do
                {
                    // read the ID
                    if (String.Equals(parameter.Name, "id", StringComparison.OrdinalIgnoreCase))
                    {
                        Name = parameter.Value;
                    }
                        // Read the database type
                    else if (String.Equals(parameter.Name, DiscoveryTypeAttrib, StringComparison.OrdinalIgnoreCase))
                    {
                        // Any discoveryType value defaults to ConnectionString; only a
                        // case-insensitive match of the ConnectionStringName marker name, such as
                        // "connectionstringname", selects that marker, while "foo" stays
                        // ConnectionString.
                        _discoveryType = Marker.ConnectionString;

                        var dbSourceTypeRawValue = parameter.Value;
                        if (String.Equals(dbSourceTypeRawValue, Marker.ConnectionStringName.ToString(), StringComparison.OrdinalIgnoreCase))
                        {
                            _discoveryType = Marker.ConnectionStringName;
                        }
                    }
                        // Read the connection string name
                    else if (String.Equals(parameter.Name, ConStrNameAttrib, StringComparison.OrdinalIgnoreCase))
                    {
                        _pxConnStringName = parameter.Value;
                    }
                        // Read the default value
                    else if (String.Equals(parameter.Name, DefaultValueAttrib, StringComparison.OrdinalIgnoreCase))
                    {
                        ParamValue = parameter.Value;
                    }
                        // Read the provider name
                    else if (String.Equals(parameter.Name, ProviderNameAttrib, StringComparison.OrdinalIgnoreCase))
                    {
                        _pxProviderName = parameter.Value;
                    }
                        // Read the parameter name
                    else if (String.Equals(parameter.Name, "parameterName", StringComparison.OrdinalIgnoreCase))
                    {
                        ParamName = parameter.Value;
                    }
                        // read the target provider
                    else if (String.Equals(parameter.Name, "deploymentProvider", StringComparison.OrdinalIgnoreCase))
                    {
                        // Without this attribute ProviderKind keeps the NotSpecified value passed
                        // to the base, and the database-provider check below runs on that.
                        ProviderKind = ProviderUtilities.ParseProviderKindOrDefault(parameter.Value);
                    }
                    else if (String.Equals(parameter.Name, "ignore", StringComparison.OrdinalIgnoreCase))
                    {
                        _ignore = false;

                        if (String.Equals(parameter.Value, "true", StringComparison.OrdinalIgnoreCase))
                            _ignore = true;                        
                    }

                } while (parameter.MoveToNextAttribute());

            // The parameterName attribute is required; a missing or empty value aborts parsing
            // before the provider check.
            if (String.IsNullOrEmpty(ParamName))
                throw new DeploymentException(StringResources.ArgumentCannotBeNullOrEmpty,
                    new object[] { "Parameter Name" });

            // Check if the database provider is correct
            var providerType = ProviderKind;
            // The registry is queried by the enum's string name.
            if (!DeploymentProviderRegistry.IsDatabaseProvider(providerType.ToString()))
            {
                throw new DeploymentException("Invalid provider type for database");
            }

            // Returns from the attribute axis to the owning element so its children can be walked.
            parameter.MoveToParent();
            _syncOption = DeployOptions.UseProviderDefault;

            _sourceValues = new List<DatabaseSource>();
            if (parameter.MoveToFirstChild())
                do
                {
                    // Text, comment and other non-element nodes are skipped; every element child
                    // must be named "source", compared case-sensitively, or a
                    // ConfigFormatException is thrown.
                    if (parameter.NodeType == XPathNodeType.Element)
                    {
                        if (parameter.Name == "source")
                        {
                            // A clone is stored because this navigator keeps moving to the next
                            // sibling; continue in a do-while still evaluates MoveToNext.
                            _sourceValues.Add(new DatabaseSource(parameter.Clone()));
                            continue;
                        }
                        else
                        {
                            throw new ConfigFormatException(parameter, "discovery.xml", StringResources.ExpectingElement, "source");
                        }
                    }
                }
                while (parameter.MoveToNext());
        }

        /// <summary>
        /// Two entries match when parameter names and values agree ignoring case, provider kinds
        /// are equal, and ConnectionStringsEqual accepts both ElementId values; any object that is
        /// not a DiscoveryEntry never matches.
        /// </summary>
        internal override bool IsEqual(ProviderInfo other)
        {
            var p = other as DiscoveryEntry;
            if (p != null)
            {
                if (String.Equals(p.ParamName, ParamName, StringComparison.OrdinalIgnoreCase) &&
                    p.ProviderKind == ProviderKind && // we're comparing enums, so we can do ==
                    String.Equals(p.ParamValue, ParamValue, StringComparison.OrdinalIgnoreCase))
                {
                    // check the element ids
                    if (!ParseHelpers.ConnectionStringsEqual(p.ElementId, ElementId))
                        return false;

                    return true;
                }
                else
                {
                    return false;
                }
            }

            return false;
        }


        /// <summary>
        /// Returns the first source whose Name equals pProvider ignoring case; with no match the
        /// out value is null and the result is false.
        /// </summary>
        internal bool FindSource(String pProvider, out DatabaseSource sourceParameters)
        {
            foreach (DatabaseSource param in Sources)
            {
                if (String.Equals(param.Name, pProvider, StringComparison.OrdinalIgnoreCase))
                {
                    sourceParameters = param;
                    return true;
                }
            }
            sourceParameters = null;
            return false;
        }

        internal DeployOptions DiscoveryMode
        {
            get { return _syncOption; }
            set { _syncOption = value; }
        }

        /// <summary>
        /// The entry's own parameter name comes first, then each source name in list order;
        /// duplicates are kept, so two sources named "a" yield "a" twice.
        /// </summary>
        internal override List<String> GetParamList()
        {
            var paramList = new List<String>();
            paramList.Add(ParamName);

            foreach(DatabaseSource srcParam in Sources)
                paramList.Add(srcParam.Name);

            return paramList;
        }

        internal List<DatabaseSource> Sources
        {
            get { return _sourceValues; }
            set { _sourceValues = value; }
        }

        internal Marker DiscoveryType
        {
            get { return _discoveryType; }
        }

        /// <summary>
        /// True only when SqlDatabaseProvider.IsSqlCeFile accepts ElementId, not merely when
        /// ElementId is non-empty.
        /// </summary>
        public bool HasElementId
        {
            get
            {
                return SqlDatabaseProvider.IsSqlCeFile(ElementId);
            }
        }

        public String ConnectionStringName
        {
            get { return _pxConnStringName; }
            set { _pxConnStringName = value; }
        }

        public String ProviderName
        {
            get { return _pxProviderName; }
            set { _pxProviderName = value; }
        }

        internal bool IgnoreSource
        {
            get { return _ignore; }
            set { _ignore = value; }
        }

        /// <summary>
        /// Backed by _pxConnectionString, which the public constructors set from their name
        /// argument.
        /// </summary>
        public String ElementId
        {
            get { return _pxConnectionString; }
            set { _pxConnectionString = value; }
        }

        /// <summary>
        /// Backed by _pxWebConfigkey; the internal constructor initialises it to an empty string.
        /// </summary>
        public String DisplayName
        {
            get { return _pxWebConfigkey; }
            set { _pxWebConfigkey = value; }
        }

        public String Description
        {
            get { return _pxScript; }
            set { _pxScript = value; }
        }

        /// <summary>
        /// Backed by _pxFinalScript; no constructor other than the copy constructor sets it.
        /// </summary>
        public String ProviderKey
        {
            get { return _pxFinalScript; }
            set { _pxFinalScript = value; }
        }
    }
}
