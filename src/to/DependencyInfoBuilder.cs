using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.XPath;
using Deployment.Iis;
using Microsoft.Web.Deployment;
using Steps;
using xg;

namespace to
{
    /// <summary>
    /// What getDependencies finds in a web server configuration: the application pools its
    /// applications use, the web server components (roles) it needs, the handlers, managed types and
    /// module images it names, and the ISAPI/CGI restriction mode; each with the paths that name
    /// it, written out as a dependencyInfo document.
    /// </summary>
    internal class DependencyInfoBuilder
    {
        private class Dependency
        {
            internal string Kind;
            internal string Name;
            internal bool Defined;
            internal bool Referenced;
            internal readonly Dictionary<string, string> Attributes = new Dictionary<string, string>();
            internal readonly SortedSet<string> Sources = new SortedSet<string>(StringComparer.OrdinalIgnoreCase);
        }

        private readonly SortedDictionary<string, Dependency> _dependencies = new SortedDictionary<string, Dependency>(StringComparer.OrdinalIgnoreCase);
        private readonly HashSet<string> _excluded = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, string> _moduleImages = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, string> _restrictionModes = new Dictionary<string, string>();

        public DependencyInfoBuilder()
        {
            ShouldComputeInstalledComponents = true;
        }

        public bool ShouldComputeInstalledComponents { get; set; }

        public bool ShouldComputeComponentsForStaticCompression { get; set; }

        public bool ShouldComputeComponentsForDynamicCompression { get; set; }

        public bool ShouldComputeComponentsForHttpStaticCompression { get; set; }

        public bool ShouldComputeComponentsForHttpDynamicCompression { get; set; }

        public bool ShouldComputeComponentsForMimeMaps { get; set; }

        /// <summary>
        /// Names (pools, components, handlers, types) left out of the result.
        /// </summary>
        public void SetExcludedDependencies(string[] names)
        {
            _excluded.UnionWith(names);
        }

        public bool IsNodeIncluded(StepKind kind, string name)
        {
            return !_excluded.Contains(name);
        }

        private Dependency Get(string kind, string name, string sourcePath)
        {
            Dependency dependency;
            if (!_dependencies.TryGetValue(kind + "/" + name, out dependency))
            {
                dependency = new Dependency { Kind = kind, Name = name };
                _dependencies.Add(kind + "/" + name, dependency);
            }
            if (!string.IsNullOrEmpty(sourcePath))
            {
                dependency.Sources.Add(sourcePath);
            }
            return dependency;
        }

        /// <summary>
        /// An application pool: defined by the configuration (its entry), or referenced by an
        /// application at sourcePath.
        /// </summary>
        public void AddDependency(string appPoolName, bool isDefinition, string sourcePath)
        {
            Dependency pool = Get("appPool", appPoolName, sourcePath);
            pool.Defined |= isDefinition;
            pool.Referenced |= !isDefinition;
        }

        /// <summary>
        /// A web server component the configuration at sourcePath needs.
        /// </summary>
        public void AddDependency(string componentName, string sourcePath)
        {
            Get("component", componentName, sourcePath);
        }

        /// <summary>
        /// A handler's script processor: one the configuration runs (isKnownHandler), or one its
        /// restriction list allows or denies (the third argument).
        /// </summary>
        public void AddHandler(string path, bool isKnownHandler, bool isKnownStaticHandler, string sourcePath, ScriptEngineKind kind)
        {
            if (!IsNodeIncluded(StepKind.Role, path))
            {
                return;
            }
            Dependency handler = Get("handler", path, sourcePath);
            if (isKnownHandler)
            {
                handler.Referenced = true;
                if (kind != ScriptEngineKind.Unspecified)
                {
                    handler.Attributes["kind"] = kind.ToString();
                }
            }
            else
            {
                handler.Attributes["allowed"] = isKnownStaticHandler.ToString().ToLowerInvariant();
            }
        }

        public void AddTypeDependency(string typeName, string sourcePath)
        {
            if (IsNodeIncluded(StepKind.Role, typeName))
            {
                Get("type", typeName, sourcePath);
            }
        }

        public void AddModuleImageToModuleMappings(string moduleName, string image)
        {
            _moduleImages[moduleName] = image;
        }

        public void SetIsapiCgiRestrictionMode(bool isIsapi, bool isAllowed)
        {
            _restrictionModes[isIsapi ? "notListedIsapisAllowed" : "notListedCgisAllowed"] = isAllowed.ToString().ToLowerInvariant();
        }

        /// <summary>
        /// The components the configuration needs beyond what its objects name: those installed on
        /// this machine and those of the global modules it lists (when the walk met web server
        /// configuration), and the compression and static content components the metabase turns
        /// on (compression needs both its switch and its filter's).
        /// </summary>
        public void PopulateNamedDependenciesFromInstalledComponents()
        {
            List<string> components = new List<string>();
            if (ShouldComputeInstalledComponents)
            {
                foreach (DependencyComponent.ComponentInfo component in IisComponentRegistry.ComponentInfos)
                {
                    if (component.WindowsInstallable() && component.IsInstalled())
                    {
                        components.Add(component.Name);
                    }
                }
                foreach (DependencyComponent.ComponentMap map in IisComponentRegistry.ComponentMaps)
                {
                    if (_moduleImages.ContainsKey(map.ModuleName))
                    {
                        components.Add(IisComponentRegistry.ComponentInfos[map.Index].Name);
                    }
                }
            }
            if (ShouldComputeComponentsForStaticCompression && ShouldComputeComponentsForHttpStaticCompression)
            {
                components.Add("HttpCompressionStatic");
            }
            if (ShouldComputeComponentsForDynamicCompression && ShouldComputeComponentsForHttpDynamicCompression)
            {
                components.Add("HttpCompressionDynamic");
            }
            if (ShouldComputeComponentsForMimeMaps)
            {
                components.Add("StaticContent");
            }
            foreach (string component in components)
            {
                if (IsNodeIncluded(StepKind.Role, component))
                {
                    AddDependency(component, null);
                }
            }
        }

        /// <summary>
        /// A pool the configuration defines that none of its applications uses is no dependency.
        /// </summary>
        public void RemoveUnusedDependencies()
        {
            List<string> unused = new List<string>();
            foreach (KeyValuePair<string, Dependency> entry in _dependencies)
            {
                if (entry.Value.Kind == "appPool" && !entry.Value.Referenced)
                {
                    unused.Add(entry.Key);
                }
            }
            unused.ForEach(key => _dependencies.Remove(key));
        }

        /// <summary>
        /// &lt;dependencyInfo&gt; with one element a dependency (appPool with defined=, component,
        /// handler with kind= or allowed=, type), each holding a source element a path that names
        /// it, then the isapiCgiRestriction mode when one was read.
        /// </summary>
        public XPathNavigator CreateNavigator()
        {
            XmlDocument document = new XmlDocument();
            XmlElement root = (XmlElement)document.AppendChild(document.CreateElement("dependencyInfo"));
            foreach (Dependency dependency in _dependencies.Values)
            {
                XmlElement element = (XmlElement)root.AppendChild(document.CreateElement(dependency.Kind));
                element.SetAttribute("name", dependency.Name);
                if (dependency.Kind == "appPool")
                {
                    element.SetAttribute("defined", dependency.Defined.ToString().ToLowerInvariant());
                }
                foreach (KeyValuePair<string, string> attribute in dependency.Attributes)
                {
                    element.SetAttribute(attribute.Key, attribute.Value);
                }
                foreach (string source in dependency.Sources)
                {
                    ((XmlElement)element.AppendChild(document.CreateElement("source"))).SetAttribute("path", source);
                }
            }
            if (_restrictionModes.Count > 0)
            {
                XmlElement restriction = (XmlElement)root.AppendChild(document.CreateElement("isapiCgiRestriction"));
                foreach (KeyValuePair<string, string> mode in _restrictionModes)
                {
                    restriction.SetAttribute(mode.Key, mode.Value);
                }
            }
            return document.CreateNavigator();
        }
    }
}
