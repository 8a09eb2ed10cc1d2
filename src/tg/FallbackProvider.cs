using Deployment.Session;
using Providers4;

namespace tg
{
    /// <summary>
    /// Stands in for an object whose content cannot be read or written by its own provider (a
    /// source item a parameter applies to but that has no stream, a database the database
    /// providers do not know): it carries the object's name and key, and it never compares equal
    /// by content, so the object is always written.
    /// </summary>
    internal class FallbackProvider : acp.ProviderBase
    {
        private readonly fy.SyncItem _source;
        private readonly string _providerName;

        internal FallbackProvider(fy.SyncItem source)
            : base(source.ProviderInfo, source.Context)
        {
            _source = source;
            _providerName = source.Name;
        }

        internal FallbackProvider(ProviderInfo info, DeploymentContext context)
            : base(info, context)
        {
            _providerName = info.Application.Name;
        }

        public override string ProviderName
        {
            get { return _providerName; }
        }

        public override string Path
        {
            get { return _source == null ? null : _source.Path; }
        }

        public override nb.AttributeData CreateKeyAttributeData()
        {
            return _source == null ? null : (nb.AttributeData)_source.KeyAttribute;
        }
    }
}
