using Deployment.Session;
using Providers4;

namespace acp
{
    /// <summary>
    /// The object provider behind a SyncItem: it reads one object (its key, attributes, content
    /// and children) from its store and writes changes to it.
    /// </summary>
    public abstract class ProviderBase
    {
        private readonly ProviderInfo _info;
        private readonly DeploymentContext _context;

        protected ProviderBase(ProviderInfo info, DeploymentContext context)
        {
            _info = info;
            _context = context;
        }

        protected ProviderBase(DeploymentContext context)
            : this(null, context)
        {
        }

        public ProviderInfo Info
        {
            get { return _info; }
        }

        public DeploymentContext Context
        {
            get { return _context; }
        }
    }
}
