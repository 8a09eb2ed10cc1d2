using System.Collections;
using System;
using System.Collections.Generic;
using fy;
using SyncEngine;

namespace EnumeratorWrappers
{
    class ResultEnumerator: IDisposable, IEnumerator<SyncItem>
    {
        IEnumerator<SyncItem> _enumerator;

        public static ResultEnumerator CreateEnumerator(SyncItem syncSet, SyncContext context)
        {
            return new ResultEnumerator(kh.ChildItemSource.GetChildren(syncSet, context));
        }

        public static ResultEnumerator CreateAlternateEnumerator(SyncItem parentSyncSet, SyncContext context)
        {
            return new ResultEnumerator(kh.ChildItemSource.GetChildren(parentSyncSet, context));
        }

        bool _moveNextSucceeded = true;

        private ResultEnumerator(IEnumerable<SyncItem> enumerable)
        {
            _enumerator = enumerable.GetEnumerator();
        }

        public SyncItem Current
        {
            get { return Enumerator.Current; }
        }

        ~ResultEnumerator()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);

            // This object will be cleaned up by the Dispose method.
            // Therefore, you should call GC.SuppressFinalize to
            // take this object off the finalization queue
            // and prevent finalization code for this object
            // from executing a second time.
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            // If disposing equals true, dispose all managed
            // and unmanaged resources.
            if (disposing)
            {
                _moveNextSucceeded = false;

                if (_enumerator != null)
                {
                    _enumerator.Dispose();
                    _enumerator = null;
                }
            }
        }

        object System.Collections.IEnumerator.Current
        {
            get { return Current; }
        }

        public bool MoveNext()
        {
            _moveNextSucceeded = Enumerator.MoveNext();
            return _moveNextSucceeded;
        }

        public void Reset()
        {
            Enumerator.Reset();
            _moveNextSucceeded = true;
        }

        public bool IsValid
        {
            get { return _moveNextSucceeded; }
        }

        IEnumerator<SyncItem> Enumerator
        {
            get { return _enumerator; }
        }
    }
}
