/*
 * Translates paths between two path manifests, the SP one and the DP one, using the winDir
 * attribute on each manifest's first element. The constructor builds two maps per side. The
 * tokenize map takes a machine path or a lower-case variable spelling to a generic token such as
 * %WINDIR%. The fixed map takes a %DORVODEX.*% token to a machine path. Each public method picks
 * one side by isSource and applies that side's pairs in turn with TextReplacer.ReplaceAll;
 * CollapseTokens runs the fixed map backwards. The maps are filled only in the constructor and are
 * not changed afterwards.
 */
using System;
using System.Collections.Generic;
using System.Xml.XPath;
using Text;

namespace PathReplacement
{
    /// <summary>
    /// Class that contains the functionality correlating the paths in the SPPathManifest and the DPPathManifest.
    /// </summary>
    internal class PathReplacer
    {
        /// <summary>
        /// Tokenize maps: keyed by machine path or variable spelling, holding the generic token;
        /// keys compare ordinal ignoring case.
        /// </summary>
        Dictionary<string, string> _spLocalToVarMap;
        Dictionary<string, string> _dpLocalToVarMap;
        /// <summary>
        /// Fixed maps: keyed by %DORVODEX.*% token, holding the machine path built from that
        /// manifest's winDir.
        /// </summary>
        Dictionary<string, string> _spLocalToVarFixedMap;
        Dictionary<string, string> _dpLocalToVarFixedMap;

        /// <summary>
        /// Initializes an instance of the PathReplacer.
        /// </summary>
        /// <param name="spPathManifest">The SP path manifest.</param>
        /// <param name="dpPathManifest">The DP path manifest.</param>
        public PathReplacer(XPathNavigator spPathManifest, XPathNavigator dpPathManifest)
        {
            _spLocalToVarMap = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            _spLocalToVarFixedMap = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            CreateMaps(spPathManifest, _spLocalToVarMap, _spLocalToVarFixedMap);

            _dpLocalToVarMap = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            _dpLocalToVarFixedMap = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            CreateMaps(dpPathManifest, _dpLocalToVarMap, _dpLocalToVarFixedMap);
        }

        /// <summary>
        /// Replaces each "%DORVODEX.*%" token with the machine path from the fixed map of the
        /// chosen side.
        /// </summary>
        public string ExpandTokens(string path, bool isSource)
        {
            string updatedPath = path;
            // True selects the SP manifest's fixed map; false selects the DP one.
            Dictionary<string, string> localToVarMap;if (!isSource)
            {
                localToVarMap = _dpLocalToVarFixedMap;
            }
            else
            {
                localToVarMap = _spLocalToVarFixedMap;
            }
            // Pairs are applied one after another to the running result, so text written by one
            // pair can be matched by a later pair.
            foreach (KeyValuePair<string, string> key in localToVarMap)
            {
                updatedPath = TextReplacer.ReplaceAll(updatedPath, key.Key, key.Value);
            }
            return updatedPath;
        }

        /// <summary>
        /// Replaces the chosen side's machine paths and lower-case variable spellings with generic
        /// tokens, e.g. with winDir "C:\Windows", "C:\Windows\System32" becomes
        /// "%WINDIR%\System32".
        /// </summary>
        public string TokenizePaths(string path, bool isSource)
        {
            string updatedPath = path;
            Dictionary<string, string> localToVarMap;

            if (!isSource)
            {
                localToVarMap = _dpLocalToVarMap;
            }
            else
            {
                localToVarMap = _spLocalToVarMap;
            }

            foreach (KeyValuePair<string, string> key in localToVarMap)
            {
                updatedPath = TextReplacer.ReplaceAll(updatedPath, key.Key, key.Value);
            }

            return updatedPath;
        }

        /// <summary>
        /// The reverse of ExpandTokens: machine paths from the fixed map are turned back into
        /// "%DORVODEX.*%" tokens.
        /// </summary>
        public string CollapseTokens(string path, bool isSource)
        {
            string updatedPath = path;
            Dictionary<string, string> localToVarMap;

            if (!isSource)
            {
                localToVarMap = _dpLocalToVarFixedMap;
            }
            else
            {
                localToVarMap = _spLocalToVarFixedMap;
            }

            foreach (KeyValuePair<string, string> key in localToVarMap)
            {
                // Key and value swap places here, so "C:\inetpub\wwwroot" becomes
                // "%DORVODEX.INETPUBDIR%\wwwroot" when the root is "C:\".
                updatedPath = TextReplacer.ReplaceAll(updatedPath, key.Value, key.Key);
            }

            return updatedPath;
        }

        /// <summary>
        /// Each non-empty winDir yields three fixed entries and six tokenize entries; e.g.
        /// "C:\Windows" gives root "C:\", so "%DORVODEX.INETPUBDIR%" maps to "C:\inetpub".
        /// </summary>
        static void CreateMaps(XPathNavigator pathManifest, Dictionary<string, string> localToVarMap, Dictionary<string, string> localToVarFixedMap)
        {
            // This moves the caller's navigator itself; with no child it stays put, and
            // GetAttribute on a non-element returns an empty string, leaving the maps empty.
            pathManifest.MoveToFirstChild();

            string winDir = pathManifest.GetAttribute("winDir", string.Empty);

            // With no winDir the maps stay empty and every method returns its input unchanged.
            if (!String.IsNullOrEmpty(winDir))
            {
                localToVarFixedMap.Add("%DORVODEX.WINDIR%", winDir);
                // Add throws on a key already present ignoring case, so a winDir spelled
                // "%windir%" fails on the next Add.
                localToVarMap.Add(winDir, "%WINDIR%");
                localToVarMap.Add("%windir%", "%WINDIR%");

                // For a relative winDir such as "Windows" the root is empty and Path.Combine
                // yields just "inetpub".
                string winDirRoot = System.IO.Path.GetPathRoot(winDir);

                string iisRootDefaultVar = System.IO.Path.Combine(winDirRoot, "inetpub");
                localToVarFixedMap.Add("%DORVODEX.INETPUBDIR%", iisRootDefaultVar);
                localToVarMap.Add(iisRootDefaultVar, "%INETPUBDIR%");
                localToVarMap.Add("%inetpubDir%", "%INETPUBDIR%");

                // The literal is lower case; whether "C:\Program Files" in a path matches rests on
                // how TextReplacer.ReplaceAll compares.
                string programFilesVar = System.IO.Path.Combine(winDirRoot, "program files");
                localToVarFixedMap.Add("%DORVODEX.PROGRAMFILES%", programFilesVar);
                localToVarMap.Add(programFilesVar, "%PROGRAMFILES%");
                localToVarMap.Add("%programfiles%", "%PROGRAMFILES%");
            }
        }
    }
}
