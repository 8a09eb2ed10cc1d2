/*
 * A sync rule that applies the source package's declared parameters to destination items and, when
 * an EncryptWebConfig provider exists, compares web.config sizes after encryption. PreSync checks
 * that every source parameter has a value and that a destination definition exists when a
 * parameter mode is set, puts resolvers in context.ExtraRules and picks up the encryptor. For each
 * destination item, GetCache runs the resolvers once and stores the result on that item.
 * CompareAttribute, Update and AddChild then use that resolved item in place of the destination,
 * and PostSync lets every resolver finish.
 */
using System;
using System.IO;
using App.AttributeCaching;
using App.Resolution;
using Deployment.Resources;
using Deployment.SyncParameters;
using FileSyncProviders;
using Keys;
using PathUtilities;
using StreamLength;
using SyncEngine;
using TargetAttributes;
using WebDeployment;
using an;
using fy;
using ml;
using TransformOptions = yv.WebConfigEncryptor.TransformWebConfigOptions;

namespace App.WebConfigEncryption
{
    /// <summary>
    /// Sync rule that applies declared parameters and compares encrypted web.config files.
    /// </summary>
    [EnumTarget]
    internal class WebConfigEncryptionSync : kc.SyncRule
    {
        /// <summary>
        /// Null unless PreSync finds an "EncryptWebConfig" provider whose handler is a
        /// WebConfigEncryptor; while it is null, the encrypted-size comparison is never used.
        /// </summary>
        private yv.WebConfigEncryptor _encryptionProvider;

        public override double Priority
        {
            get { return 0.3; }
        }

        public override bool IsEnabled
        {
            get { return true; }
        }

        public override bool ShouldSync
        {
            get { return false; }
        }

        internal yv.WebConfigEncryptor EncryptionProvider
        {
            get { return _encryptionProvider; }
        }

        public override void PreSync(SyncContext context)
        {
            // The first source parameter with a null value aborts the sync with an error naming it
            // and its description.
            foreach (SyncParameter parameter in (context.SourceObject.Package != null ? context.SourceObject.Package.Definition : new qk.AccessControlList()))
            {
                if (parameter.Value == null)
                {
                    throw new Microsoft.Web.Deployment.DeploymentClientServerException(
                        StringFormatter.Format(StringResources.MissingSourceParameter, new object[] { parameter.Name, parameter.Description3 }),
                        StringResources.MissingSourceParameter,
                        new object[] { parameter.Name, parameter.Description3 });
                }
            }

            // Any non-zero parameter mode needs a destination package that has a definition.
            if (context.Options.ParameterOptions.Mode != 0)
            {
                if (context.DestinationObject.Package == null || context.DestinationObject.Package.Definition == null)
                {
                    throw new Microsoft.Web.Deployment.DeploymentClientServerException(
                        StringFormatter.Format(StringResources.NoDeclaredParameters, new object[] { context.DestinationObject.Name }),
                        StringResources.NoDeclaredParameters,
                        new object[] { context.DestinationObject.Name });
                }
            }

            // Resolvers are built from the source definition, or from null without a package;
            // CompareAttribute and Update change nothing when this list is empty.
            context.ExtraRules = PathResolver.CreateList(context.SourceObject.Package != null ? context.SourceObject.Package.Definition : null);

            HandlerProvider handlerProvider = null;
            if (context.Providers.TryGet("EncryptWebConfig", out handlerProvider))
            {
                _encryptionProvider = handlerProvider.Handler as yv.WebConfigEncryptor;
            }
        }

        public override int CompareAttribute(SyncContext context, SyncItem sourceItem, ConfigAttribute sourceAttribute, SyncItem destItem, ConfigAttribute destAttribute, int result)
        {
            if (context.ExtraRules.Count > 0)
            {
                AttributeCache cache = GetCache(context, destItem);
                if (cache.CachedAttribute != null)
                {
                    // The attribute of the same name on the resolved item is compared in place of
                    // the destination attribute, and the incoming result is discarded.
                    ConfigAttribute cachedAttribute = cache.CachedAttribute.Attributes[destAttribute.Name];
                    FileAttributeSource fileSource = sourceItem.Provider as FileAttributeSource;
                    // The encrypted path is taken only when all of these hold: the resolved item
                    // comes from a file content provider, the source is a file, the attribute is
                    // "size", an encryptor exists, and the source file is named web.config in any
                    // case.
                    if (cache.CachedAttribute.Provider is ul.FileContentProvider
                        && fileSource != null
                        && sourceAttribute.Name == "size"
                        && EncryptionProvider != null
                        && string.Equals(PathHelper.GetFileName(fileSource.FullPath), "web.config", StringComparison.OrdinalIgnoreCase))
                    {
                        return CompareEncryptedLength(cache.CachedAttribute, sourceItem);
                    }
                    return sourceAttribute.CompareTo(cachedAttribute);
                }
            }
            return result;
        }

        /// <summary>
        /// Decrypts the resolved item's content and throws WebConfigAlreadyEncrypted if the
        /// transform reports it as encrypted. It then encrypts the source with the source's
        /// provider name, using the resolved item's path and context. A skipped or unencrypted
        /// result counts as different (1); otherwise equal lengths give 0 and unequal lengths give
        /// 1.
        /// </summary>
        private int CompareEncryptedLength(SyncItem cachedItem, SyncItem sourceItem)
        {
            bool modified;
            bool encrypted;
            bool skipped;
            using (Stream cachedStream = cachedItem.Provider.GetStream())
            using (zw.TransformedStream cachedContent = EncryptionProvider.Transform(cachedItem.Path, cachedStream, TransformOptions.Decrypt, null, cachedItem.Context, out modified, out encrypted, out skipped))
            {
                if (encrypted)
                {
                    string message = StringFormatter.Format(StringResources.SourceWebConfigAlreadyEncrypted, new object[] { cachedItem.Path });
                    throw new zg.DeployException(KeyCode.WebConfigAlreadyEncrypted, message, message);
                }

                string providerName = EncryptionProvider.GetProviderName(sourceItem);
                using (Stream sourceStream = sourceItem.Provider.GetStream())
                using (zw.TransformedStream sourceContent = EncryptionProvider.Transform(cachedItem.Path, sourceStream, TransformOptions.Encrypt, providerName, cachedItem.Context, out modified, out encrypted, out skipped))
                {
                    if (skipped || !encrypted)
                    {
                        return 1;
                    }

                    // Both providers' Size values are overwritten with the transformed lengths
                    // before the lengths are compared.
                    cachedItem.Provider.Size = StreamLengthCounter.ComputeLength(cachedContent);
                    sourceItem.Provider.Size = StreamLengthCounter.ComputeLength(sourceContent);
                    return cachedContent.Length != sourceContent.Length ? 1 : 0;
                }
            }
        }

        public override void Update(SyncContext context, SyncItem sourceItem, ref SyncItem destItem, ref bool proceed)
        {
            if (context.ExtraRules.Count > 0)
            {
                AttributeCache cache = GetCache(context, destItem);
                if (cache.CachedAttribute != null)
                {
                    // The engine then works with the parameter-resolved item; when no resolver
                    // applied, the cache holds null and destItem is left as it was, and proceed is
                    // never changed.
                    destItem = cache.CachedAttribute;
                }
            }
        }

        public override void AddChild(SyncContext context, SyncItem sourceItem, ref SyncItem destItem, ref bool proceed)
        {
            // Added children get the same substitution as updated items.
            Update(context, sourceItem, ref destItem, ref proceed);
        }

        public override void PostSync(SyncContext context)
        {
            foreach (PathResolver resolver in context.ExtraRules)
            {
                // Runs for every resolver after the sync, with the destination's context.
                resolver.FinishIfNotHandled(context.DestinationObject.Context);
            }
        }

        internal static SyncItem GetTransformedAttribute(SyncItem item)
        {
            // Returns the item stored by GetCache, or null when nothing has been cached yet or no
            // resolver applied.
            AttributeCache cache = item.GetCachedValue(CacheKeyName) as AttributeCache;
            if (cache != null)
            {
                return cache.CachedAttribute;
            }
            return null;
        }

        private static AttributeCache GetCache(SyncContext context, SyncItem item)
        {
            // Resolvers are chained: once one succeeds, later resolvers receive its output, so
            // with A and B both matching, the cache holds B's result of A's result. A null result
            // is cached too, so the resolvers run at most once per item, and the cache is stored
            // on the original item, not on the resolved one.
            AttributeCache cache = item.GetCachedValue(CacheKeyName) as AttributeCache;
            if (cache == null)
            {
                SyncItem originalItem = item;
                SyncItem resolvedItem = null;
                foreach (PathResolver resolver in context.ExtraRules)
                {
                    SyncItem output = null;
                    if (resolver.TryProcess(context, item, out output))
                    {
                        resolvedItem = output;
                        item = resolvedItem;
                    }
                }
                cache = new AttributeCache(resolvedItem);
                originalItem.SetCachedValue(CacheKeyName, cache);
            }
            return cache;
        }

        private static string CacheKeyName
        {
            // The full type name is the cache key shared by GetCache and GetTransformedAttribute.
            get { return typeof(WebConfigEncryptionSync).ToString(); }
        }

        public override string ProviderName
        {
            get { return "Parameterization"; }
        }

        public override string DisplayName
        {
            get { return StringResources.FriendlyNameRuleParameterization; }
        }

        public override string Description2
        {
            get { return StringResources.DescriptionRuleParameterization; }
        }
    }
}
