namespace fq
{
    /// <summary>
    /// Lets the one who started a package stream writer stop it: Check throws once the check it
    /// was made with says so.
    /// </summary>
    internal class CancellationMonitor
    {
        private readonly Callbacks.CancelCheck _check;

        public CancellationMonitor(Callbacks.CancelCheck check)
        {
            _check = check;
        }

        public void Check()
        {
            if (_check != null && _check())
            {
                throw new fh.SyncCancelledException();
            }
        }
    }
}
