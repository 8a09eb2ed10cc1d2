using System;
using System.Globalization;
using System.IO;
using System.Xml;
using System.Xml.XPath;
using App.Regex;
using ConnectionStrings2;
using Deployment.Resources;
using Paths2;
using XmlUtilities;


namespace Deployment.Transforms
{
    static class TransformLoader
    {
        //Transform file specific constants
        private const string TransformFileName = "transform.xml";
        /// <summary>
        /// Matches any element whose tags attribute contains sqlconnectionstring in any letter
        /// case, since translate folds the tags to lower case first. A transform file can replace
        /// this through its sqlparamsearch attribute.
        /// </summary>
        private static string SQLParamSearch = "//*[contains(translate(@tags,'ABCDEFGHIJKLMNOPQRSTUVWXYZ','abcdefghijklmnopqrstuvwxyz'),'sqlconnectionstring')]";
        /// <summary>
        /// Filled in lazily by WebpiDirectory and then kept for the life of the process.
        /// </summary>
        private static string WebpiDir = String.Empty;

        private static string TransformFilePath { get { return PathHelper.CombineWindowsPath(WebpiDirectory, TransformFileName); } }
        private static string WebpiDirectory
        {
            get
            {
                if (String.IsNullOrEmpty(WebpiDir))
                {
                    // %systemdrive% is expanded at first use, so later changes to the environment
                    // are not picked up.
                    WebpiDir = PathHelper.CombineWindowsPath(Environment.ExpandEnvironmentVariables("%systemdrive%"), "Program Files\\Microsoft\\Web Platform Installer" + "\\Transformation Files");
                }

                return WebpiDir;
            }
        }

        /// <summary>
        /// Loads parameters defined in the infconfig file into memory, which can then be used to
        /// apply tranformations on the application file during package install.
        /// </summary>
        /// <param name="xmlDorvoDexApp">The application file as a XPathNavigator object.</param>
        /// <param name="dbType">Database type used during package installation</param>
        /// <returns></returns>
        internal static XPathNavigator LoadTransformedDocument(XPathNavigator xmlDorvoDexApp, string dbType)
        {
            XmlDocument infConfig;
            XPathNavigator navTransformInf;
            XPathNavigator inf;

            try
            {
                // With no transform file the application document is returned unchanged.
                if (!d.FileOperations.FileExists(TransformFilePath))
                {
                    return xmlDorvoDexApp;                    
                }

                // XmlResolver is null and the reader settings come from CreateSafeReaderSettings,
                // so external entities are not resolved while loading.
                infConfig = new XmlDocument() { XmlResolver = null };
                using (StreamReader reader = new StreamReader(TransformFilePath))
                using (XmlReader r = XmlReader.Create(reader, XmlHelper.CreateSafeReaderSettings()))
                {
                    infConfig.Load(r);
                }

                inf = infConfig.CreateNavigator();
                inf.MoveToRoot();
                inf.MoveToFirstChild();

                // The root element must be transform. Otherwise a format exception is thrown, and
                // the catch at the end swallows it.
                if (inf.Name != "transform")
                {
                    throw new en.ConfigFormatException(inf, TransformFileName, StringResources.ExpectingElement, "transform");
                }


                // Try to get the new search filter if defined. Not all transform files require this attribute.
                if (inf.MoveToAttribute("sqlparamsearch", string.Empty))
                {
                    // The static field is overwritten, so the new filter stays in force for every
                    // later call, not only this file.
                    SQLParamSearch = inf.Value;
                    inf.MoveToParent();   
                }

                // Child elements are walked in document order, and the first app element whose
                // search matches and whose provider check passes ends the walk.
                if (inf.MoveToFirstChild())
                {
                    do
                    {
                        if (inf.NodeType == XPathNodeType.Element)
                        {
                            if (inf.Name == "app")
                            {
                                string search;
                                string replaceFile;
                                string provider;
                                if (TryGetSearchAndSwapAttributes(inf, out search, out replaceFile, out provider))
                                {
                                    // we've found the app search element for the app file terget path.
                                    // check node list for existence of app file in target path.
                                    XPathNodeIterator nodeList = xmlDorvoDexApp.Select(search);
                                    if ((nodeList != null) && (nodeList.Count > 0))
                                    {
                                        if (!String.IsNullOrEmpty(provider))
                                        {
                                            // An app element with a dbProvider applies only when
                                            // dbType matches it ignoring case. An empty dbType
                                            // skips every such element.
                                            if (String.IsNullOrEmpty(dbType) || !dbType.Equals(provider, StringComparison.OrdinalIgnoreCase))
                                            {
                                                // Steps back from the attributes read by
                                                // TryGetSearchAndSwapAttributes so that MoveToNext
                                                // moves on to the next sibling element.
                                                inf.MoveToParent();
                                                continue;
                                            }
                                        }
                                        string replaceFilePath = replaceFile;

                                        XmlDocument xmlDorvoDexInfConfig = new XmlDocument() { XmlResolver = null };
                                        // replacementFile is resolved relative to the
                                        // transformation files directory.
                                        using (StreamReader reader = new StreamReader(PathHelper.CombineWindowsPath(WebpiDirectory, replaceFilePath)))
                                        using (XmlReader r = XmlReader.Create(reader, XmlHelper.CreateSafeReaderSettings()))
                                        {
                                            xmlDorvoDexInfConfig.Load(r);
                                        }
                                        XPathNavigator xmlDorvoDexInf = xmlDorvoDexInfConfig.CreateNavigator();
                                        xmlDorvoDexInf.MoveToRoot();
                                        navTransformInf = GetTransformInf(xmlDorvoDexApp, xmlDorvoDexInf);
                                        return navTransformInf;
                                    }
                                    inf.MoveToParent();
                                    
                                }
                            }
                            else
                            {
                                // Any element other than app is rejected. The exception is
                                // swallowed below and the original document is returned.
                                throw new en.ConfigFormatException(inf, "transform", StringResources.UnexpectedElement, inf.Name);
                            }
                        }
                    }
                    while (inf.MoveToNext());
                }
            }
            catch (Exception)
            {
                // Ignore (WebDeploy Transform) exceptions
            }
            return xmlDorvoDexApp;
        }

        /// <summary>
        /// Returns the app search atribute, search and swap atrributes for the application file.
        /// </summary>
        /// <param name="transform">The infconfig file as an XPathNavigator.</param>
        /// <param name="search">search expression for the application file being evaluated.</param>
        /// <param name="replacementFile">relative path of the file that is used to update the parameter being captured by the app search attribute.</param>
        /// <param name="provider">database that is supported by the application file</param>
        private static bool TryGetSearchAndSwapAttributes(XPathNavigator transform, out string search, out string replacementFile, out string provider)
        {
            search = string.Empty;
            replacementFile = string.Empty;
            provider = string.Empty;
            if (transform.MoveToFirstAttribute())
            {
                do
                {
                    if (transform.Name.Equals("search", StringComparison.OrdinalIgnoreCase))
                    {
                        search = transform.Value;
                    }
                    else if (transform.Name.Equals("replacementFile", StringComparison.OrdinalIgnoreCase))
                    {
                        replacementFile = transform.Value;
                    }
                    else if (transform.Name.Equals("dbProvider", StringComparison.OrdinalIgnoreCase))
                    {
                        provider = transform.Value;
                    }
                }
                while (transform.MoveToNextAttribute());
            }
            if (!String.IsNullOrEmpty(search) && !String.IsNullOrEmpty(replacementFile))
            {
                return true;
            }

            return false;

        }

        /// <summary>
        /// Gets the search element from the xmlDorvoDexInf file, appends to it the matching
        /// parameter entries of the xmlDorvoDexApp file and then returns it as an XPathNavigator
        /// to be used to update the application file.
        /// </summary>
        private static XPathNavigator GetTransformInf(XPathNavigator xmlDorvoDexApp, XPathNavigator xmlDorvoDexInf)
        {
            // Get the parameter specified search node within the transform document
            XPathNavigator xmlTransform = xmlDorvoDexInf.SelectSingleNode(SQLParamSearch);
            if (xmlTransform != null)
            {
                // moves the pointer to the element 'name' attribute which has the param name specified
                if (xmlTransform.MoveToAttribute("name", string.Empty))
                {
                    // this has the param name as identified in the setParameter section
                    string importName = xmlTransform.Value;
                    // move back to the parent so the matches can be appended to it
                    xmlTransform.MoveToParent();

                    // Find the parameter with that name in the application document
                    string connectionStringSearch = String.Format(CultureInfo.CurrentCulture, "//parameter[@name='{0}']", importName);
                    XPathNavigator xmlParameter = xmlDorvoDexApp.SelectSingleNode(connectionStringSearch);
                    if (xmlParameter != null)
                    {
                        // Move to the first search element
                        bool success = xmlParameter.MoveToFirstChild();
                        // Walks the parameter's child elements. A child is copied under the
                        // transform node only when its match attribute unescapes to a valid
                        // connection string.
                        while (success)
                        {
                            if (xmlParameter.MoveToAttribute("match", string.Empty))
                            {
                                if (!String.IsNullOrEmpty(xmlParameter.Value) && ConnectionStringHelper.IsValidConnectionString(RegexHelper.UnescapePattern(xmlParameter.Value)))
                                {
                                    xmlParameter.MoveToParent();
                                    xmlTransform.AppendChild(xmlParameter);
                                }
                                else
                                {
                                    xmlParameter.MoveToParent();
                                }
                            }
                            success = xmlParameter.MoveToNext();
                        }
                    }
                    // Returns a navigator positioned at the root, so callers see the whole
                    // modified replacement document.
                    xmlTransform.MoveToRoot();
                    return xmlTransform;
                }
            }
            return xmlDorvoDexInf;
        }
    }
}
