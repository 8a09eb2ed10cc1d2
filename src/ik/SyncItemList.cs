using System;
using System.Collections.Generic;
using fy;
using SyncEngine;

namespace ik
{
    /// <summary>
    /// The children of a sync object that the rules let through (SyncContext.Admit), in the
    /// order their provider gives them, held for one comparison and released with it.
    /// </summary>
    internal class SyncItemList : List<SyncItem>, IDisposable
    {
        private SyncItemList(IEnumerable<SyncItem> items)
            : base(items)
        {
        }

        internal static SyncItemList Create(SyncItem item, SyncContext context)
        {
            return new SyncItemList(context.Admit(item.GetChildren(), item));
        }

        public void Dispose()
        {
            foreach (SyncItem item in this)
            {
                item.Dispose();
            }
        }
    }
}
