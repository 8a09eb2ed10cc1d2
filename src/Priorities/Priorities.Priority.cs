/*
 * Byte-sized priorities in numeric order Low 1, Normal 2, High 3; the value 0 has no member.
 */
namespace Priorities {
    internal enum Priority : byte {
        Low = 1,
        High = 3,
        Normal = 2,
    }
}
