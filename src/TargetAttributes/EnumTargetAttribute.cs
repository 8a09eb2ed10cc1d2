/*
 * Marker attribute carrying no data, allowed once per class and not inherited.
 */
namespace TargetAttributes
{
    using System;

    [AttributeUsage(AttributeTargets.Class, AllowMultiple=false, Inherited=false)]
    public sealed class EnumTargetAttribute : Attribute
    {
        public EnumTargetAttribute()
        {
        }
    }
}
