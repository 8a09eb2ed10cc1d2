using System;
using Microsoft.Web.Deployment;

namespace App.Sql
{
    [Serializable]
    class CommandDelimiterSetting : ach.DeploymentSetting
    {
        /// <summary>
        /// Uses the platform newline, so on Windows it is CR LF + "GO" + CR LF. This is unlike the
        /// escaped "\\n" constants below.
        /// </summary>
        public static string GoBatchSeparator { get { return goBatchSeparator; } }

        /// <summary>
        /// This is the delimiter used by default when SQL dump is taking place
        /// </summary>
        internal const string LineBreakDelimiter = "\\n";

        /// <summary>
        /// This is the delimiter used when a commandDelimiter is not specified and we are going through Merge/Delete
        /// </summary>
        internal const string GoBatchDelimiter = "\\nGO\\n";

        /// <summary>
        /// This is the delimiter used when a commandDelimiter is not specified and we are going through Sync
        /// </summary>
        internal const string StatementDelimiter = ";\\n\\n";

        /// <summary>
        /// Plain constant with no escape sequences.
        /// </summary>
        internal const string EndDelimiter = "END;";


        private static string goBatchSeparator = System.Environment.NewLine + "GO" + System.Environment.NewLine;

        /// <summary>
        /// Registered under the name commandDelimiter. The value is checked in Validate.
        /// </summary>
        public CommandDelimiterSetting(string commandDelimiter) : base("commandDelimiter", commandDelimiter) { }
        public override Type ValueType { get { return typeof(string); } }

        /// <summary>
        /// Null is allowed and means no delimiter. An empty value, a real CR or LF, or the escaped
        /// text \r is rejected with the setting name in the error.
        /// </summary>
        public override object Validate(object value)
        {
            if (value == null) return null;
            string delimValue = value.ToString();
            if (string.IsNullOrEmpty(delimValue) || delimValue.Contains("\n") || delimValue.Contains("\r") || delimValue.Contains(@"\r")) throw new DeploymentException(Deployment.Resources.StringResources.InvalidParameterValue, value, "commandDelimiter");
            // The value is returned as a string because ValueType is string.
            return delimValue;
        }

        public override string DisplayName { get { return Deployment.Resources.StringResources.DatabaseCommandSeparatorSettingDescription; } }

        public override string Description { get { return Deployment.Resources.StringResources.FriendlyNameDatabaseCommandSeparatorSetting; } }
    }
}
