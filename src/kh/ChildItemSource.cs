using System;
using System.Collections.Generic;
using fy;
using SyncEngine;

namespace kh
{
    /// <summary>
    /// The children of a sync object that the rules let through (SyncContext.Admit), in the order
    /// the directory merge of SyncContext walks them: by path, ignoring case, where they have one,
    /// otherwise by key.
    /// </summary>
    internal static class ChildItemSource
    {
        internal static IEnumerable<SyncItem> GetChildren(SyncItem item, SyncContext context)
        {
            List<SyncItem> children = new List<SyncItem>(context.Admit(item.GetChildren(), item));
            children.Sort(CompareChildren);
            return children;
        }

        private static int CompareChildren(SyncItem left, SyncItem right)
        {
            if (left.Path != null || right.Path != null)
            {
                return StringComparer.OrdinalIgnoreCase.Compare(left.Path, right.Path);
            }
            if (left.KeyAttribute == null || right.KeyAttribute == null)
            {
                return (left.KeyAttribute == null ? 0 : 1) - (right.KeyAttribute == null ? 0 : 1);
            }
            return left.KeyAttribute.CompareTo(right.KeyAttribute);
        }
    }
}
