/*
 * Exposes one backup setting as a sync object whose key attribute takes its name and value from
 * the constructor arguments, and reports the read/write flag as its only extra attribute.
 */
namespace Deployment.Backup
{
    internal class BackupSettingProvider : acp.ProviderBase
    {

        private string keyName;

        private string keyValue;

        private bool readWrite;

        public BackupSettingProvider(Deployment.Session.DeploymentContext context, string keyName, string keyValue, bool readWrite) : base( context)
        {
            this.keyName = keyName;
            this.keyValue = keyValue;
            this.readWrite = readWrite;
        }

        public override void GetAttributes(aab.AttributeWriter writer)
        {
            // The flag is written under the fixed name "ReadWrite", whatever key this instance
            // carries.
            writer.Add(new nb.AttributeData("ReadWrite", readWrite));
        }

        public override string ProviderName
        {
            get
            {
                return "backupSetting";
            }
        }

        public override nb.AttributeData CreateKeyAttributeData()
        {
            // The attribute name is the stored key name, so each instance can key its item under a
            // different attribute.
            return new nb.AttributeData( keyName,  keyValue,  pe.AttributeKind.Key );
        }
    }
}
