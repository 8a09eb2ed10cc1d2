using System;

namespace Services.CommitOps
{
    // Summary:
    //     Interface used by consumers to persist changes made.
    public interface ArchiveSessionBase : IDisposable
    {
        // Summary:
        //     Allows a consumer to commit all made changes.
        void CommitChanges(abn.ArchiveOptions options);
    }
}
