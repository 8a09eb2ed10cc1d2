using System.Collections.Generic;
using Services.CommitOps;

namespace abn
{
    /// <summary>
    /// The changes of a sync that are written in one go at its end, such as a package's files:
    /// each is committed once, in the order added.
    /// </summary>
    public class ArchiveOptions
    {
        private readonly List<ArchiveSessionBase> _sessions = new List<ArchiveSessionBase>();
        private readonly Deployment.Session.DeploymentContext _context;

        internal ArchiveOptions(Deployment.Session.DeploymentContext context)
        {
            _context = context;
        }

        /// <summary>
        /// The context of the side whose changes these are: the sessions trace through it.
        /// </summary>
        internal Deployment.Session.DeploymentContext Context
        {
            get { return _context; }
        }

        public void Add(ArchiveSessionBase session)
        {
            if (!_sessions.Contains(session))
            {
                _sessions.Add(session);
            }
        }

        internal void Commit()
        {
            foreach (ArchiveSessionBase session in _sessions)
            {
                session.CommitChanges(this);
            }
            _sessions.Clear();
        }
    }
}
