/*
 * Loads an fcgiext.ini file when constructed and, on request, writes its applications as a fastCgi
 * XML fragment. ToXml walks the [Types] entries, takes the section name after each '=', and writes
 * one application element per distinct name, filled from that section's settings. Only settings
 * the section actually has become attributes, except the executable path, which is always written.
 */
using System.Collections.Generic;
using System.Text;
using System.Xml;
using d;
using Delimiters;
using IniData;

namespace acz
{
    /// <summary>
    /// The FastCGI extension's fcgiext.ini: its [Types] section maps a file extension (with an
    /// optional ":site id") to the name of an application's section, which holds that
    /// application's settings (ExePath, Arguments, MaxInstances, EnvironmentVars=NAME:VALUE,...).
    /// ToXml gives the applications as the web server's fastCgi section, each application once.
    /// </summary>
    internal class FcgiExtConfig : IniDataReader
    {
        // An ini setting and the attribute of the fastCgi application it becomes.
        private static readonly string[,] Settings =
        {
            { "Arguments", "arguments" },
            { "MaxInstances", "maxInstances" },
            { "IdleTimeout", "idleTimeout" },
            { "ActivityTimeout", "activityTimeout" },
            { "RequestTimeout", "requestTimeout" },
            { "InstanceMaxRequests", "instanceMaxRequests" },
            { "Protocol", "protocol" },
            { "QueueLength", "queueLength" },
            { "RapidFailsPerMinute", "rapidFailsPerMinute" },
            { "MonitorChangesTo", "monitorChangesTo" },
            { "StderrMode", "stderrMode" },
        };

        /// <summary>
        /// The file path, kept so IsValid can check it again later.
        /// </summary>
        private readonly string _path;

        internal FcgiExtConfig(string path)
        {
            _path = path;
            // The file is read once here; later changes to it are not seen by ToXml.
            LoadFile(_path, false);
        }

        internal override bool IsValid()
        {
            // Validity means only that the file still exists; its contents are not checked.
            return FileOperations.FileExists(_path);
        }

        /// <summary>
        /// An entry such as "php:3=PHP" names section PHP; entries with no '=' or nothing after it
        /// are skipped.
        /// </summary>
        internal string ToXml()
        {
            StringBuilder xml = new StringBuilder();
            using (XmlWriter writer = XmlWriter.Create(xml))
            {
                writer.WriteStartElement("fastCgi");
                List<string> written = new List<string>();
                foreach (string type in GetEntries("Types"))
                {
                    int index = type.IndexOf('=');
                    string application = index == -1 ? string.Empty : type.Substring(index + 1).Trim();
                    // Names are compared upper-cased, so "PHP" and "php" yield one application,
                    // written from the first entry that names it.
                    if (application.Length == 0 || written.Contains(application.ToUpperInvariant()))
                    {
                        continue;
                    }
                    written.Add(application.ToUpperInvariant());

                    writer.WriteStartElement("application");
                    // Written even when ExePath is missing, then as an empty string.
                    writer.WriteAttributeString("fullPath__key__", GetString(application, "ExePath", string.Empty));
                    for (int i = 0; i < Settings.GetLength(0); i++)
                    {
                        string value = GetString(application, Settings[i, 0], null);
                        if (value != null)
                        {
                            writer.WriteAttributeString(Settings[i, 1], value);
                        }
                    }
                    // Written only when the section has the setting, and then as "true" or "false"
                    // whatever its spelling in the file.
                    if (GetString(application, "FlushNamedPipe", null) != null)
                    {
                        writer.WriteAttributeString("flushNamedPipe", GetBoolean(application, "FlushNamedPipe", false) ? "true" : "false");
                    }

                    // The environmentVariables element is always written, empty when the section
                    // lists none.
                    writer.WriteStartElement("environmentVariables");
                    foreach (string variable in GetListValues(application, "EnvironmentVars"))
                    {
                        // Splits at the first colon only, so "PATH:C:\x" gives name PATH and value
                        // "C:\x"; with no colon the value is empty.
                        string[] parts = variable.Split(PathSeparators.ColonChars, 2);
                        writer.WriteStartElement("environmentVariable");
                        writer.WriteAttributeString("name__key__", parts[0].Trim());
                        writer.WriteAttributeString("value", parts.Length > 1 ? parts[1].Trim() : string.Empty);
                        writer.WriteEndElement();
                    }
                    writer.WriteEndElement();

                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
                // Flushes so the builder holds the whole fragment before it is read.
                writer.Flush();
            }
            return xml.ToString();
        }
    }
}
