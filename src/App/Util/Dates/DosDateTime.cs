/*
 * Holds a date and a time as two 16-bit values, compared field by field, with a DefaultValue whose
 * date value is 33 and time value 0.
 */
using System;
using System.Diagnostics;

namespace App.Util.Dates
{
    [DebuggerDisplay("{Date}, {Time}")]
    struct DosDateTime:IEquatable<DosDateTime>
    {
        public UInt16 DateValue;
        public UInt16 TimeValue;
        /// <summary>
        /// matching on date and time
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public bool Equals(DosDateTime obj)
        {
            return ((DateValue == obj.DateValue) && (TimeValue == obj.TimeValue));
        }
        private static DosDateTime CreateDefault()
        {
            DosDateTime ret;
            ret.DateValue = 33;
            ret.TimeValue = 0;
            return ret;
        }

        /// <summary>
        /// Built once by CreateDefault and shared.
        /// </summary>
        internal static readonly DosDateTime DefaultValue = CreateDefault();
    }
}
