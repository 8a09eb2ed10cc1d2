using System;

namespace zz
{
    /// <summary>
    /// Marks a method (an operation such as getSystemInfo) that the provider catalog registers.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class OperationAttribute : Attribute
    {
    }
}
