using System;

namespace Markers
{
    /// <summary>
    /// May appear once on a struct and is not inherited.
    /// </summary>
    [AttributeUsage(AttributeTargets.Struct, AllowMultiple = false, Inherited = false)]
    public sealed class ObsoleteMarkerAttribute : Attribute
    {
        public ObsoleteMarkerAttribute()
            : base()
        {
        }
    }
}
