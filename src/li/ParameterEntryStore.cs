/*
 * Keeps the parameters an application was imported with as a settings collection backed by
 * parameters.xml, plus one database provider name held as an attribute of the root element.
 * Loading hands the file to AccessControlList.AddParameters for parsing and checking, then moves
 * each parsed parameter into this collection. Saving writes the same root-and-parameter form that
 * AddParameters reads, so a saved file loads back the same way.
 */
using System.Collections.Generic;
using System.Xml;
using System.Xml.XPath;
using Deployment.SyncParameters;
using it;
using qk;
using WebDeployment.Store;

namespace li
{
    /// <summary>
    /// The parameters an application was imported with, kept in the parameters.xml of its store
    /// folder (the form of a package's parameters.xml), with the database provider the package
    /// named.
    /// </summary>
    internal class ParameterEntryStore : SettingsCollectionBase<SyncParameter>
    {
        private string _databaseProvider;

        public ParameterEntryStore(ParameterStore store, string directory)
            : base(store, directory, "parameters.xml")
        {
        }

        /// <summary>
        /// Returns the collection itself with no copy, so the sequence reflects any later changes.
        /// </summary>
        public IEnumerable<SyncParameter> Items
        {
            get { return this; }
        }

        public void SetDatabaseProvider(string providerName)
        {
            _databaseProvider = providerName;
            SetChanged();
        }

        protected override void LoadFromFile(XPathNavigator navigator, string path)
        {
            AccessControlList parameters = new AccessControlList();
            parameters.AddParameters(navigator, path);
            foreach (SyncParameter parameter in parameters)
            {
                Add(parameter);
            }
            navigator.MoveToFirstChild();
            // An absent attribute yields an empty string here, which LoadDocument treats like null
            // and leaves out on save.
            _databaseProvider = navigator.GetAttribute("databaseProvider", string.Empty);
        }

        protected override void LoadDocument(XmlDocument document, ParameterStore store)
        {
            XmlElement root = document.CreateElement("parameters");
            if (!string.IsNullOrEmpty(_databaseProvider))
            {
                root.SetAttribute("databaseProvider", _databaseProvider);
            }
            foreach (SyncParameter parameter in this)
            {
                XmlElement element = document.CreateElement("parameter");
                parameter.Serialize(element);
                root.AppendChild(element);
            }
            document.AppendChild(root);
        }
    }
}
