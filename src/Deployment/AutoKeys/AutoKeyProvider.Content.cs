using System.IO;
using System.Text;
using acp;
using fy;

namespace Deployment.AutoKeys
{
    partial class AutoKeyProvider
    {
        /// <summary>
        /// auto stands for whatever source it is synced with, so it takes a source of any kind.
        /// </summary>
        public override bool IsVirtual
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Makes, on this machine, an object of the source's own kind at the source's path: the
        /// factory of the source's provider creates it from the source's settings in this
        /// destination's context. The sync then adds it from the source, or updates it where it
        /// exists, by its kind's own Add or Update (runCommand's runs the command). An object a
        /// package stores has no settings of its own: it is made from its kind and full path. The
        /// sync's ProviderPath parameter entries give the object the parameter's value for its path.
        /// </summary>
        public override ProviderBase AddChild(SyncItem source, int position, bool whatIf)
        {
            Providers4.ProviderInfo info = source.ProviderInfo ?? new Providers4.ProviderInfo(new Deployment.Settings.ProviderSettings(source.Name) { Path = source.ProviderPath });
            string path = ResolvePath(source.Name, info.Name);
            if (path != info.Name)
            {
                info = new Providers4.ProviderInfo(info.Native);
                info.Native.Path = path;
            }
            return info.Application.CreateProvider(info, Context);
        }

        /// <summary>
        /// The path as the sync's parameter resolvers give it, each on the previous one's result.
        /// </summary>
        private string ResolvePath(string kind, string path)
        {
            SyncEngine.SyncContext sync = (SyncEngine.SyncContext)Context.GetValue(typeof(SyncEngine.SyncContext).FullName);
            foreach (App.Resolution.PathResolver resolver in sync.ExtraRules)
            {
                string resolved;
                if (resolver.TryResolvePath(Context, kind, path, out resolved))
                {
                    path = resolved;
                }
            }
            return path;
        }

        /// <summary>
        /// The key's value as UTF-8 text in a stream read from its start; empty for an object
        /// that has no key.
        /// </summary>
        private static MemoryStream GetMemoryStreamContent(ml.ConfigAttribute key)
        {
            string text = key == null ? null : key.GetValue<string>();
            return new MemoryStream(Encoding.UTF8.GetBytes(text ?? string.Empty));
        }
    }
}
