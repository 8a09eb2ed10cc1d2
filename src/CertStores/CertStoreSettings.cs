/*
 * Mirrors the two secrets of the IIS central certificate store, Password and PrivateKeyPassword,
 * between deployment attributes and values under HKLM\SOFTWARE\Microsoft\IIS\CentralCertProvider.
 * On read, each registry value is Base64-decoded, decrypted and emitted with a companion
 * "<name>Type" attribute that records its registry value kind. On write, that same pair is read
 * back, the secret is encrypted and Base64-encoded, and it is stored with the recorded kind, so a
 * read followed by a write keeps the value kind. Add, AddChild and Update first require IIS 8 or
 * newer and an existing key, which CentralCertsKey opens read-only and caches until Dispose closes
 * it.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;

namespace CertStores
{
    internal class CertStoreSettings : acp.ProviderBase
    {
        public const string CertStoreSettingsName = "certStoreSettings";

        /// <summary>
        /// Cached read-only handle to the central certificate key, filled lazily by CentralCertsKey
        /// and closed in Dispose.
        /// </summary>
        private Microsoft.Win32.RegistryKey centralCertProviderKey;
        /// <summary>
        /// Set when GetAttributes finds the key missing or fails while reading it.
        /// </summary>
        private bool providerKeyExistenceVerified;

        /// <summary>
        /// Suffix that names the companion attribute holding a secret's registry value kind, such
        /// as PasswordType for Password.
        /// </summary>
        const string typeStr = "Type";

        internal CertStoreSettings(Providers4.ProviderInfo info, Deployment.Session.DeploymentContext context)
            : base(info, context)
        {
        }

        public override void Add(fy.SyncItem features, bool fForceAdd)
        {
            // The key is checked through the cached read-only handle, so an existing key is
            // required before anything is written.
            if (!App.IisVersions.IisVersionChecks.IsIis8OrNewer || CentralCertsKey == null)
            {
                throw new Deployment2.DeploymentErrorException(
                        Keys.KeyCode.FeatureStateException,
                        Deployment.Resources.StringResources.CentralCertStoreNotSupportedError);

            }

            // A forced add passes the checks above but writes nothing.
            if (fForceAdd) return;

            Microsoft.Win32.RegistryKey ccpKey = jw.RegistryHelper.OpenKey(
                    "HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\IIS\\CentralCertProvider",
                    true, true, true
                    );

            try
            {
                // Each secret is written only if its attribute is present, so a missing one leaves
                // any existing registry value untouched.
                AddEncryptedPropertyToStore(features, ccpKey, "Password");
                AddEncryptedPropertyToStore(features, ccpKey, "PrivateKeyPassword");
            }
            finally
            {
                if (ccpKey != null) ccpKey.Dispose();
            }
        }

        private void AddEncryptedPropertyToStore(fy.SyncItem features,
                                                 Microsoft.Win32.RegistryKey regKey, string propertyName)
        {
            ml.ConfigAttribute val;

            if (features.Attributes.TryGetValue(propertyName, out val))
            {
                // Parsing is case-sensitive, so the companion attribute must spell a
                // RegistryValueKind name exactly, for example "String" for PasswordType.
                Microsoft.Win32.RegistryValueKind regValueKind = (Microsoft.Win32.RegistryValueKind)
                            Enum.Parse(typeof(Microsoft.Win32.RegistryValueKind),
                                    features.Attributes[propertyName + typeStr].GetValue<string>(),
                                    false);

                // Encrypted bytes are stored as Base64 text, which ReadSecretValues reverses.
                string encryptedString = Convert.ToBase64String(CertificateProtection.CertificateKeyProtector.Encrypt(val.GetValue<string>()));

                regKey.SetValue(propertyName, encryptedString, regValueKind);
            }
        }

        public override acp.ProviderBase AddChild(fy.SyncItem features, int depth, bool fForceAdd)
        {
            if (!App.IisVersions.IisVersionChecks.IsIis8OrNewer || CentralCertsKey == null)
            {
                throw new Deployment2.DeploymentErrorException(
                        Keys.KeyCode.FeatureStateException,
                        Deployment.Resources.StringResources.CentralCertStoreNotSupportedError);

            }

            if (fForceAdd) return null;

            // Only regValue children get a provider, named by their name attribute, and any other
            // child type yields null.
            if (features.Name == "regValue")
            {
                return new RegistryProviders.RegistryValueProvider((Providers4.ProviderInfo)null, Context, (jw.RegistryHelper)null, features.Attributes["name"].GetValue<string>());
            }
            return null;
        }

        public override nb.AttributeData CreateKeyAttributeData()
        {
            // The key attribute is the fixed registry path, so every instance identifies the same
            // store.
            return new nb.AttributeData(
                @"path",
                "HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\IIS\\CentralCertProvider",
                pe.AttributeKind.Property
                );
        }
        public override void Delete(bool fForceDelete)
        {
            // A forced delete returns without touching the registry.
            if (fForceDelete) return;

            Microsoft.Win32.RegistryKey ccpKey =
                jw.RegistryHelper.OpenKey(IisRegistryPath, true, false, false);

            try
            {
                // The CentralCertProvider subkey is removed from its IIS parent key, and passing
                // false means a missing subkey raises no error.
                ccpKey.DeleteSubKey(@"CentralCertProvider", false);
            }
            finally
            {
                if (ccpKey != null) ccpKey.Dispose();
            }
        }

        protected override void Dispose(bool fDisposing)
        {
            try
            {
                // The cached key is closed only on explicit disposal, and the finally block makes
                // sure the base cleanup still runs if closing throws.
                if (fDisposing && centralCertProviderKey != null) centralCertProviderKey.Close();
            }
            finally
            {
                base.Dispose(fDisposing);
            }
        }

        public override void GetAttributes(aab.AttributeWriter attributes)
        {
            try
            {
                // Reading the CentralCertsKey property here may open and cache the key.
                if (CentralCertsKey != null)
                {
                    GetEncryptedAttributesFromKey(attributes, CentralCertsKey, "Password");
                    GetEncryptedAttributesFromKey(attributes, CentralCertsKey, "PrivateKeyPassword");
                }
                else
                {
                    providerKeyExistenceVerified = true;
                }
            }
            catch (Exception ex)
            {
                // The flag is also set when reading fails, before the exception is rethrown.
                providerKeyExistenceVerified = true;
                throw ex;
            }
        }

        private void GetEncryptedAttributesFromKey(
            aab.AttributeWriter attributes,
            Microsoft.Win32.RegistryKey key,
            string propertyName)
        {
            foreach (nb.AttributeData attribute in ReadSecretValues(key, propertyName))
            {
                attributes.Add(attribute);
            }
        }
        internal static IList<nb.AttributeData> ReadSecretValues(
            Microsoft.Win32.RegistryKey key,
            string propertyName)
        {
            IList<nb.AttributeData> attrList = new List<nb.AttributeData>();

            // Values that are missing or not strings become null, and that property is then
            // skipped entirely.
            var value = key.GetValue(propertyName, null) as string;

            if (value != null)
            {
                Microsoft.Win32.RegistryValueKind regValueKind = key.GetValueKind(propertyName);

                // An empty stored string is passed through without decoding.
                if (value != string.Empty)
                {
                    value = CertificateProtection.CertificateKeyProtector.Decrypt(Convert.FromBase64String(value));
                }
                // Each present secret yields two attributes: the decrypted value marked Encrypted,
                // and its registry kind name as a plain property.
                attrList.Add(new nb.AttributeData(propertyName, value,
                                    pe.AttributeKind.Encrypted));

                attrList.Add(new nb.AttributeData(propertyName + typeStr, regValueKind.ToString(), pe.AttributeKind.Property));
            }

            return attrList;
        }

        public override void Update(fy.SyncItem features, bool fForceUpdate)
        {
            if (!App.IisVersions.IisVersionChecks.IsIis8OrNewer || CentralCertsKey == null)
            {
                throw new Deployment2.DeploymentErrorException(
                       Keys.KeyCode.FeatureStateException,
                       Deployment.Resources.StringResources.CentralCertStoreNotSupportedError);
            }

            // A forced update passes the checks above but writes nothing.
            if (fForceUpdate) return;

            Microsoft.Win32.RegistryKey ccpKey = jw.RegistryHelper.OpenKey(
                                "HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\IIS\\CentralCertProvider",
                                true, true, true);

            try
            {
                UpdateEncryptedPropertyInStore(features, ccpKey, "Password");
                UpdateEncryptedPropertyInStore(features, ccpKey, "PrivateKeyPassword");
            }
            finally
            {
                if (ccpKey != null) ccpKey.Dispose();
            }

        }
        private void UpdateEncryptedPropertyInStore(fy.SyncItem features,
                                                    Microsoft.Win32.RegistryKey regKey, string propertyName)
        {
            ml.ConfigAttribute configAttr;

            // A secret present in the incoming item is rewritten, and an absent one is deleted
            // from the key, so after an update the registry matches the item exactly.
            if (features.Attributes.TryGetValue(propertyName, out configAttr))
            {
                AddEncryptedPropertyToStore(features, regKey, propertyName);
            }
            else
            {
                // Passing false means deleting a value that does not exist raises no error.
                regKey.DeleteValue(propertyName, false);
            }
        }
        private Microsoft.Win32.RegistryKey CentralCertsKey
        {
            get
            {
                // When the key does not exist the handle stays null, so each later access tries to
                // open it again.
                if (centralCertProviderKey == null)
                {
                    centralCertProviderKey = jw.RegistryHelper.OpenKey(
                        "HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\IIS\\CentralCertProvider", false, false, false);
                }
                return centralCertProviderKey;
            }
        }
        public override string ProviderName
        {
            get
            {
                return CertStoreSettingsName;
            }
        }
        /// <summary>
        /// The parent of the central certificate key, used by Delete to remove that key as a
        /// subkey.
        /// </summary>
        public string IisRegistryPath
        {
            get
            {
                return "HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\IIS";
            }
        }
    }
}
