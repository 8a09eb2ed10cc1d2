/*
 * Turns the process arguments into one CommandLine object in a single pass. Each argument is split
 * into a name and a value, matched without regard to case against a known switch, and stored on a
 * property; defaults and required-argument checks run afterwards. Unknown switches, unknown verbs
 * and a missing verb or source throw ArgumentException with a message from StringResources.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Deployment.Resources;

namespace DorvoDex
{
    /// <summary>
    /// The arguments of dorvodex.exe: -verb: (sync, delete, dump or a method's name), -source: (auto
    /// for delete), -dest:, -enableRule:, -disableRule:, -enableLink:, -disableLink:, -skip:, -whatif,
    /// -useChecksum, -declareParam:, -setParam:, -help and -serialize.
    /// </summary>
    internal class CommandLine
    {
        /// <summary>
        /// Verb values are stored in this lowercase form, and the "delete" check in Parse relies on
        /// that.
        /// </summary>
        internal static readonly List<string> Verbs = new List<string> { "sync", "delete", "dump" };

        internal string Verb { get; private set; }

        internal ProviderArgument Source { get; private set; }

        internal ProviderArgument Dest { get; private set; }

        internal List<string> EnabledRules { get; } = new List<string>();

        internal List<string> DisabledRules { get; } = new List<string>();

        internal List<string> EnabledLinks { get; } = new List<string>();

        internal List<string> DisabledLinks { get; } = new List<string>();

        internal List<ProviderArgument> Skips { get; } = new List<ProviderArgument>();

        internal bool WhatIf { get; private set; }

        internal bool UseChecksum { get; private set; }

        internal List<Dictionary<string, string>> DeclaredParameters { get; } = new List<Dictionary<string, string>>();

        internal List<Dictionary<string, string>> SetParameters { get; } = new List<Dictionary<string, string>>();

        internal bool Help { get; private set; }

        internal bool Serialize { get; private set; }

        internal static CommandLine Parse(string[] args)
        {
            var commandLine = new CommandLine();
            foreach (var arg in args)
            {
                // The argument is split at the first colon only, so "-dest:package=c:\a.zip" gives
                // the name "dest" and the value "package=c:\a.zip". Leading '-' and '/' are both
                // stripped from the name.
                var colon = arg.IndexOf(':');
                var name = (colon < 0 ? arg : arg.Substring(0, colon)).TrimStart('-', '/');
                var value = colon < 0 ? string.Empty : arg.Substring(colon + 1);
                switch (name.ToLowerInvariant())
                {
                    case "verb":
                        // Example: "-verb:SYNC" stores "sync". A value not found in Verbs is tried
                        // as a registered method name, and is otherwise rejected. When -verb,
                        // -source or -dest is repeated, the last one wins.
                        commandLine.Verb = Verbs.Find(v => string.Equals(v, value, StringComparison.OrdinalIgnoreCase)) ?? FindMethod(value) ?? throw Invalid("verb", value);
                        break;
                    case "source":
                        commandLine.Source = ProviderArgument.Parse(value);
                        break;
                    case "dest":
                        commandLine.Dest = ProviderArgument.Parse(value);
                        break;
                    case "enablerule":
                        // The value is split on commas, so an empty value adds one empty string;
                        // repeated switches add to the same list.
                        commandLine.EnabledRules.AddRange(value.Split(','));
                        break;
                    case "disablerule":
                        commandLine.DisabledRules.AddRange(value.Split(','));
                        break;
                    case "enablelink":
                        commandLine.EnabledLinks.AddRange(value.Split(','));
                        break;
                    case "disablelink":
                        commandLine.DisabledLinks.AddRange(value.Split(','));
                        break;
                    case "skip":
                        commandLine.Skips.Add(ProviderArgument.Parse(value));
                        break;
                    // Flag switches ignore any value, so "-whatif:false" still sets WhatIf.
                    case "whatif":
                        commandLine.WhatIf = true;
                        break;
                    case "usechecksum":
                        commandLine.UseChecksum = true;
                        break;
                    case "declareparam":
                        commandLine.DeclaredParameters.Add(ProviderArgument.ParsePairs(value));
                        break;
                    case "setparam":
                        commandLine.SetParameters.Add(ProviderArgument.ParsePairs(value));
                        break;
                    case "help":
                        commandLine.Help = true;
                        break;
                    case "serialize":
                        commandLine.Serialize = true;
                        break;
                    default:
                        // The whole argument, not just its value, goes into the error message.
                        throw Invalid(name, arg);
                }
            }

            if (commandLine.Verb == null && !commandLine.Help)
            {
                throw new ArgumentException(String.Format(CultureInfo.CurrentCulture, StringResources.MissingRequiredArgument, "verb"), "verb");
            }

            // Only the delete verb gets the default source "auto".
            if (commandLine.Source == null && commandLine.Verb == "delete")
            {
                commandLine.Source = ProviderArgument.Parse("auto");
            }

            // This check also runs when -help is given, so -help without -source and without the
            // delete verb still throws.
            if (commandLine.Source == null)
            {
                throw new ArgumentException(StringResources.NoSourceSpecified, "source");
            }

            return commandLine;
        }

        /// <summary>
        /// The name of the method (getParameters, getSystemInfo ...) that the catalog or the
        /// settings file registers under the given name, compared without case; null when none.
        /// </summary>
        private static string FindMethod(string name)
        {
            fn.ExtensionMethodBase method;
            // A new methods collection is built on every call, and the registered name is
            // returned, so the stored verb takes its registered spelling.
            return ip.DeploymentProviderRegistry.CreateMethodsCollection().TryGet(name, out method) ? method.Name : null;
        }

        private static ArgumentException Invalid(string name, string value)
        {
            // value is shown in the message, and name becomes the exception's ParamName.
            return new ArgumentException(String.Format(CultureInfo.CurrentCulture, StringResources.ArgumentIsNotValid, value), name);
        }
    }
}
