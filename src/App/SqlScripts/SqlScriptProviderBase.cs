/*
 * Base for sqlScript providers. They report sqlScript as their provider name, supply no key
 * attribute, and describe add, add-child and update alike with the adding-database-script message
 * built from the item name.
 */
using an;
using Deployment.Resources;
using Deployment.Session;
using nb;

namespace App.SqlScripts
{
    internal abstract class SqlScriptProviderBase : acp.ProviderBase
    {
        internal const string SqlScriptName = "sqlScript";
        internal const string SizeName = "size";
        internal const string LastWriteTimeName = "lastWriteTime";

        protected SqlScriptProviderBase(DeploymentContext context) : base(context)
        {
        }

        public override string ProviderName
        {
            get { return SqlScriptName; }
        }

        public override AttributeData CreateKeyAttributeData()
        {
            return null;
        }

        public override string GetAddMessage(string name)
        {
            // A null name becomes empty so the formatted message never receives a null argument.
            name = name ?? string.Empty;
            return StringFormatter.Format(StringResources.AddingDatabaseScriptMessage, new object[] { name });
        }

        public override string GetAddChildMessage(string parentName, string name)
        {
            // The parent name is ignored; only the child's name appears in the message.
            return GetAddMessage(name);
        }

        public override string GetUpdateMessage(string name)
        {
            return GetAddMessage(name);
        }
    }
}
