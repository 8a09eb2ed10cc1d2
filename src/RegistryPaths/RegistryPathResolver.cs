namespace RegistryPaths
{
    internal class RegistryPathResolver : dk.ObjectResolver
    {
        public override string GetAbsolutePath(fy.SyncItem obj)
        {
            // Children of a regKey are resolved under the parent's path joined with a backslash,
            // for example "HKLM\Soft" plus "Run" gives "HKLM\Soft\Run".
            if (obj.Parent != null && obj.Parent.Name == "regKey")
            {
                return obj.Parent.ProviderPath + "\\" + obj.KeyAttribute.GetValue<string>();
            }

            return obj.KeyAttribute.GetValue<string>();
        }
    }
}
