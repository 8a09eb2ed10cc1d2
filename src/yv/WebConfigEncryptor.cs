using System.Configuration;
using System.IO;
using System.Xml;
using Deployment.Resources;
using Deployment.Session;
using fy;
using TargetAttributes;
using XmlUtilities;
using zw;

namespace yv
{
    /// <summary>
    /// The rule EncryptWebConfig (off unless enabled): it encrypts the connectionStrings section
    /// of web.config files with a protected-configuration provider. The Parameterization rule
    /// uses it to compare a parameterized web.config with one already encrypted.
    /// </summary>
    [EnumTarget]
    internal class WebConfigEncryptor : kc.SyncRule
    {
        private const string SectionName = "connectionStrings";
        private const string DefaultProviderName = "RsaProtectedConfigurationProvider";

        internal enum TransformWebConfigOptions
        {
            Encrypt,
            Decrypt,
        }

        public override bool IsEnabled
        {
            get { return false; }
        }

        /// <summary>
        /// The protected-configuration provider the item's web.config is encrypted with.
        /// </summary>
        internal string GetProviderName(SyncItem item)
        {
            return DefaultProviderName;
        }

        /// <summary>
        /// Encrypts or decrypts the connectionStrings section of the web.config read from
        /// content. encrypted tells whether the section was encrypted before a Decrypt, or is after
        /// an Encrypt; skipped, that the file has no such section or the provider is unknown, and
        /// the content is returned as it was; modified, that the content changed.
        /// </summary>
        internal TransformedStream Transform(string path, Stream content, TransformWebConfigOptions options, string providerName, DeploymentContext context, out bool modified, out bool encrypted, out bool skipped)
        {
            modified = false;
            encrypted = false;
            skipped = false;

            XmlDocument document = new XmlDocument();
            document.XmlResolver = null;
            document.PreserveWhitespace = true;
            using (XmlReader reader = XmlReader.Create(content, XmlHelper.CreateSafeReaderSettings()))
            {
                document.Load(reader);
            }

            XmlElement section = document.DocumentElement == null ? null : document.DocumentElement[SectionName];
            if (section == null)
            {
                skipped = true;
                return Save(document);
            }

            string sectionProvider = section.GetAttribute("configProtectionProvider");
            encrypted = sectionProvider.Length > 0;
            if (options == TransformWebConfigOptions.Decrypt)
            {
                if (encrypted)
                {
                    ProtectedConfigurationProvider decryptor = ProtectedConfiguration.Providers[sectionProvider];
                    XmlNode encryptedData = section["EncryptedData"];
                    if (decryptor == null || encryptedData == null)
                    {
                        skipped = true;
                        return Save(document);
                    }
                    XmlNode clear = decryptor.Decrypt(encryptedData);
                    section.RemoveAll();
                    foreach (XmlNode child in clear.ChildNodes)
                    {
                        section.AppendChild(document.ImportNode(child, true));
                    }
                    modified = true;
                }
                return Save(document);
            }

            if (encrypted)
            {
                return Save(document);
            }
            ProtectedConfigurationProvider encryptor = ProtectedConfiguration.Providers[providerName ?? DefaultProviderName];
            if (encryptor == null)
            {
                skipped = true;
                return Save(document);
            }
            XmlNode cipher = encryptor.Encrypt(section);
            section.RemoveAll();
            section.SetAttribute("configProtectionProvider", encryptor.Name);
            section.AppendChild(document.ImportNode(cipher, true));
            modified = true;
            encrypted = true;
            return Save(document);
        }

        private static TransformedStream Save(XmlDocument document)
        {
            using (MemoryStream output = new MemoryStream())
            {
                document.Save(output);
                return new TransformedStream(output.ToArray());
            }
        }

        public override string ProviderName
        {
            get { return "EncryptWebConfig"; }
        }

        public override string DisplayName
        {
            get { return StringResources.FriendlyNameRuleEncryptWebConfig; }
        }

        public override string Description2
        {
            get { return StringResources.DescriptionRuleEncryptWebConfig; }
        }
    }
}
