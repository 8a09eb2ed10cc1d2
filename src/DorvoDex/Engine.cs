using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Xml;
using Deployment.Options;
using Deployment.Resources;
using Deployment.Settings;
using Deployment.Sync;
using fy;

namespace DorvoDex
{
    /// <summary>
    /// Runs a parsed command line through the engine: dump lists the objects of the source, sync
    /// makes the destination match the source under the rules, links and skip directives given,
    /// and prints the change summary; any other verb names a method, run on the source and its
    /// result printed as XML. With -serialize (as a database provider runs dorvodex out of
    /// process) the trace messages, the summary or the error are serialized result elements of
    /// one output element, and the run itself stays in process.
    /// </summary>
    internal static class Engine
    {
        internal static void Run(CommandLine commandLine, TextWriter output)
        {
            if (commandLine.Help)
            {
                WriteHelp(commandLine, output);
                return;
            }
            if (!commandLine.Serialize)
            {
                Sync(commandLine, output);
                return;
            }
            ip.DeploymentProviderRegistry.SkipConfigSettings = true;
            output.WriteLine("<output>");
            try
            {
                Sync(commandLine, output);
            }
            catch (Exception e)
            {
                WriteResult(output, e);
            }
            output.WriteLine("</output>");
        }

        private static void WriteResult(TextWriter output, object value)
        {
            output.WriteLine("<result data=\"" + Streams.StreamHelper.FormatObject(value) + "\"/>");
        }

        private static void Sync(CommandLine commandLine, TextWriter output)
        {

            DeploymentOptions sourceOptions = CreateOptions(commandLine, commandLine.Source, output);
            using (SyncItem source = ip.DeploymentProviderRegistry.GetObjectFromProviderOptions(CreateSettings(commandLine.Source), sourceOptions))
            {
                if (commandLine.Verb == "dump")
                {
                    Dump(source, output);
                    return;
                }

                if (commandLine.Verb != "sync" && commandLine.Verb != "delete")
                {
                    if (!source.Exists)
                    {
                        throw new Microsoft.Web.Deployment.DeploymentException(source.Error, StringResources.InvalidSource);
                    }
                    output.WriteLine(((System.Xml.XPath.XPathNavigator)source.Invoke(commandLine.Verb)).OuterXml);
                    return;
                }

                if (commandLine.Dest == null)
                {
                    throw new ArgumentException(String.Format(System.Globalization.CultureInfo.CurrentCulture, StringResources.MissingRequiredArgument, "dest"), "dest");
                }
                foreach (Dictionary<string, string> pairs in commandLine.SetParameters)
                {
                    Deployment.SyncParameters.SyncParameter parameter = source.Parameters[Value(pairs, "name")] ?? throw new Microsoft.Web.Deployment.DeploymentException(StringResources.UnknownDeclaredParameter, Value(pairs, "name"));
                    parameter.Value = Value(pairs, "value");
                }
                DeploymentOptions destinationOptions = CreateOptions(commandLine, commandLine.Dest, output);
                using (SyncItem destination = ip.DeploymentProviderRegistry.GetObject(new Providers4.ProviderInfo(CreateSettings(commandLine.Dest)), destinationOptions, source))
                {
                    SyncReporting.SyncResults results = source.SyncTo(destination, CreateRuleSet(commandLine));
                    if (commandLine.Serialize)
                    {
                        WriteResult(output, results);
                        return;
                    }
                    output.WriteLine(results.CreateNavigator().OuterXml);
                }
            }
        }

        /// <summary>
        /// The settings the source's provider supports: their names, or with -serialize the
        /// serialized settings as the data attribute of a result element, as DorvoDexExecutor reads
        /// them.
        /// </summary>
        private static void WriteHelp(CommandLine commandLine, TextWriter output)
        {
            ach.DeploymentSetting[] settings = ip.DeploymentProviderRegistry.ProviderFactories.GetFactory(commandLine.Source.Provider).GetSupportedSettings();
            if (!commandLine.Serialize)
            {
                foreach (ach.DeploymentSetting setting in settings)
                {
                    output.WriteLine(setting.Name);
                }
                return;
            }
            using (XmlWriter writer = XmlWriter.Create(output, new XmlWriterSettings { OmitXmlDeclaration = true }))
            {
                writer.WriteStartElement("result");
                writer.WriteAttributeString("data", Streams.StreamHelper.FormatObject(settings));
                writer.WriteEndElement();
            }
            output.WriteLine();
        }

        /// <summary>
        /// The options of one side of the command: the links enabled and disabled, and the remote
        /// agent its provider argument names (computerName, userName, password, authType), which
        /// are taken out of the provider's settings.
        /// </summary>
        private static DeploymentOptions CreateOptions(CommandLine commandLine, ProviderArgument argument, TextWriter output)
        {
            DeploymentOptions options = new DeploymentOptions();
            string value;
            if (argument.Settings.TryGetValue("computerName", out value))
            {
                options.ServerUrl = value;
            }
            if (argument.Settings.TryGetValue("userName", out value))
            {
                options.UserName = value;
            }
            if (argument.Settings.TryGetValue("password", out value))
            {
                options.Password = value;
            }
            if (argument.Settings.TryGetValue("authType", out value))
            {
                options.AuthenticationType = value;
            }
            foreach (string name in new string[] { "computerName", "userName", "password", "authType" })
            {
                argument.Settings.Remove(name);
            }
            options.TraceMessage += (sender, traceEvent) =>
            {
                if (traceEvent.Level <= TraceLevel.Info && !commandLine.Serialize)
                {
                    output.WriteLine(traceEvent.Message);
                }
                else if (traceEvent.Level <= TraceLevel.Info && (traceEvent is Tracing.TraceMessage || traceEvent is Tracing4.TraceMessage))
                {
                    WriteResult(output, traceEvent);
                }
            };
            foreach (SyncProviders.SyncProviderBase link in options.LinkExtensions)
            {
                if (commandLine.EnabledLinks.Contains(link.ProviderName))
                {
                    link.DisableLink = false;
                }
                if (commandLine.DisabledLinks.Contains(link.ProviderName))
                {
                    link.DisableLink = true;
                }
            }
            return options;
        }

        private static ProviderSettings CreateSettings(ProviderArgument argument)
        {
            ProviderSettings settings = new ProviderSettings(argument.Provider);
            settings.Path = argument.Path;
            foreach (KeyValuePair<string, string> setting in argument.Settings)
            {
                settings.Components[setting.Key].Value = setting.Value;
            }
            return settings;
        }

        /// <summary>
        /// The value of a -declareParam: or -setParam: pair, null when it is not given.
        /// </summary>
        private static string Value(Dictionary<string, string> pairs, string name)
        {
            string value;
            return pairs.TryGetValue(name, out value) ? value : null;
        }

        /// <summary>
        /// The default rules, with those named by -enableRule: added and those named by
        /// -disableRule: taken out, one skip rule for each -skip:, the parameters of -declareParam:,
        /// and -verb:delete, -whatif and -useChecksum.
        /// </summary>
        private static SyncRuleSet CreateRuleSet(CommandLine commandLine)
        {
            SyncRuleSet ruleSet = new SyncRuleSet();
            ruleSet.DeleteDestination = commandLine.Verb == "delete";
            ruleSet.WhatIf = commandLine.WhatIf;
            ruleSet.UseChecksum = commandLine.UseChecksum;
            foreach (Dictionary<string, string> pairs in commandLine.DeclaredParameters)
            {
                Deployment.SyncParameters.SyncParameter parameter = new Deployment.SyncParameters.SyncParameter(Value(pairs, "name"), string.Empty, Value(pairs, "defaultValue"), string.Empty);
                parameter.AddEntry(new SyncRules.SyncRule(Value(pairs, "kind"), Value(pairs, "scope"), Value(pairs, "match"), string.Empty));
                ruleSet.DeclaredParameters.Add(parameter);
            }
            ou.ProviderCollection defaultRules = SyncRuleSet.LoadDefaultRules();
            foreach (string name in commandLine.EnabledRules)
            {
                WebDeployment.HandlerProvider rule;
                if (!defaultRules.TryGet(name, out rule))
                {
                    throw new Microsoft.Web.Deployment.DeploymentException(StringResources.UnknownRule, name);
                }
                if (!ruleSet.Rules.Contains(name))
                {
                    ruleSet.Rules.Add(rule);
                }
            }
            foreach (string name in commandLine.DisabledRules)
            {
                if (ruleSet.Rules.Contains(name))
                {
                    ruleSet.Rules.Remove(name);
                }
            }
            int skipNumber = 0;
            foreach (ProviderArgument skip in commandLine.Skips)
            {
                XmlDocument document = new XmlDocument();
                XmlElement element = document.CreateElement("skip");
                element.SetAttribute(skip.Provider, skip.Path);
                foreach (KeyValuePair<string, string> setting in skip.Settings)
                {
                    element.SetAttribute(setting.Key, setting.Value);
                }
                document.AppendChild(element);
                skipNumber++;
                ruleSet.Rules.Add(new rn.SkipRule("skip" + skipNumber, document.DocumentElement.CreateNavigator()));
            }
            return ruleSet;
        }

        /// <summary>
        /// Writes each object below the manifest the registry wraps the source in: its kind, its
        /// full path and its other attributes, one object a line, parents before children.
        /// </summary>
        private static void Dump(SyncItem item, TextWriter output)
        {
            if (!item.Exists)
            {
                throw new Microsoft.Web.Deployment.DeploymentException(item.Error, StringResources.InvalidSource);
            }
            foreach (SyncItem child in item.GetChildren())
            {
                System.Text.StringBuilder line = new System.Text.StringBuilder(child.Name + " " + child.ProviderPath);
                foreach (ml.ConfigAttribute attribute in child.Attributes)
                {
                    if (child.KeyAttribute == null || attribute.Name != child.KeyAttribute.Name)
                    {
                        line.Append(" " + attribute.Name + "=\"" + (attribute.Value == null ? string.Empty : attribute.Value.ValueText) + "\"");
                    }
                }
                output.WriteLine(line.ToString());
                Dump(child, output);
            }
        }
    }
}
