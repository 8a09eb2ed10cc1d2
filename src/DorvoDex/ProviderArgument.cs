using System;
using System.Collections.Generic;
using System.Globalization;
using Deployment.Resources;
using Parsing2;

namespace DorvoDex
{
    /// <summary>
    /// One provider argument of the command line, as in -source:dirPath=C:\site,computerName=x:
    /// the first pair names the provider and its path, the rest are its settings.
    /// </summary>
    internal class ProviderArgument
    {
        internal string Provider { get; private set; }

        internal string Path { get; private set; }

        internal Dictionary<string, string> Settings { get; private set; }

        internal static ProviderArgument Parse(string value)
        {
            var parser = new Parser();
            var pairs = parser.ParseKeyValues(value);
            if (parser.FirstKey == null)
            {
                throw new ArgumentException(String.Format(CultureInfo.CurrentCulture, StringResources.ArgumentIsNotValid, value), "value");
            }

            var argument = new ProviderArgument { Provider = parser.FirstKey, Path = pairs[parser.FirstKey], Settings = pairs };
            pairs.Remove(parser.FirstKey);
            return argument;
        }

        /// <summary>
        /// All the name=value pairs of an argument, as -declareParam: and -setParam: give them.
        /// </summary>
        internal static Dictionary<string, string> ParsePairs(string value)
        {
            return new Parser().ParseKeyValues(value);
        }

        /// <summary>
        /// Splits name=value pairs with the shared argument rules and keeps the first name.
        /// </summary>
        private class Parser : ArgumentParser<string>
        {
            internal string FirstKey { get; private set; }

            protected override string ParseValue(string settingName, string settingValue)
            {
                if (FirstKey == null)
                {
                    FirstKey = settingName;
                }

                return settingValue;
            }

            protected override void HandleObjectParameterAlreadySpecified(string setting)
            {
                throw new ArgumentException(String.Format(CultureInfo.CurrentCulture, StringResources.ObjectParameterAlreadySpecified, setting), setting);
            }
        }
    }
}
