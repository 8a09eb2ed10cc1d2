/*
 * A provider setting with the fixed name "syncPackageTimeStamps", a caller-supplied alternate
 * name, and a description taken from string resources.
 */
using Deployment.Resources;

namespace PackageTimestamps
{
    class SyncTimestampSetting : oo.ProviderSettingBase
    {
        internal const string SettingName = "syncPackageTimeStamps";

        public SyncTimestampSetting(string alternateName)
            : base(SettingName, alternateName)
        {

        }
        /// <summary>
        /// Returns the constant directly rather than the value kept by the base class.
        /// </summary>
        public override string Name
        {
            get { return SettingName; }
        }

        public override string Description
        {
            get { return StringResources.SyncPackageTimeStampSettingDescription; }
        }
    }
}
