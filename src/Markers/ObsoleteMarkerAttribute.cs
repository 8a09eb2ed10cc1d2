using System;

namespace Markers
{
    /// <summary>
    /// Marks a built-in skip directive class; may appear once on a class and is not inherited.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class ObsoleteMarkerAttribute : Attribute
    {
        public ObsoleteMarkerAttribute()
            : base()
        {
        }
    }
}
