namespace Microsoft.Web.Deployment.ChangedObject
{
    /// <summary>
    /// A change journal reason (any of its flags) and the kind of change it is.
    /// </summary>
    internal class Mapping
    {
        internal readonly NativeMethods.ChangeReason _reason;
        internal readonly Levels.LogLevel _type;

        internal Mapping(NativeMethods.ChangeReason reason, Levels.LogLevel type)
        {
            _reason = reason;
            _type = type;
        }
    }
}
