using System;

namespace mr
{
    /// <summary>
    /// Marks a provider factory, so that the provider catalog registers it when it loads the
    /// assembly's types.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class ProviderAttribute : Attribute
    {
    }
}
