/*
 * A serializable deployment setting whose value type is the enum type it is given. Its description
 * inserts that enum's member names, joined by commas, into a resource format string.
 */
using System;
using Deployment.Resources;

namespace EnumSettings
{
    [Serializable]
    class EnumValuesSetting: ach.DeploymentSetting
    {
        private Type _enumType;

        public EnumValuesSetting(string name, string alternateName, Type enumType)
            : base (name, alternateName)
        {
            _enumType = enumType;
        }

        internal EnumValuesSetting(string name, string alternateName, Type enumType, bool supported)
            :this(name, alternateName, enumType)
        {
            // Chains to the public constructor first, then stores supported in
            // DoAllDependsOnCheck.
            DoAllDependsOnCheck = supported;
        }

        public override string Name
        {
            get { return base.Name; }
        }

        public override string Description
        {
            get
            {
                // For an enum with members A and B, the inserted text is "A, B". Enum.GetNames
                // throws if _enumType is null or not an enum type.
                return an.StringFormatter.Format(StringResources.DeploymentObjectEnumParameter, new object[] { string.Join(", ", Enum.GetNames(_enumType)) });
            }
        }

        public override Type ValueType
        {
            get { return _enumType; }
        }
    }
}
