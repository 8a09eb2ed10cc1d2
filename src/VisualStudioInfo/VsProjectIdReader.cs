/*
 * Logs the Visual Studio project id found in a site's web.config, but only when the request type
 * and hosting mode allow it.
 */
using System;
using System.Globalization;
using System.IO;
using App.IisVersions;
using App.TraceHelpers;
using HttpContextAdapters;

namespace VisualStudioInfo
{
    public static partial class VsProjectIdReader
    {
        private const string ProjectIdFormat = "VSProjectId: {0}";

        internal static void ReportVsProjectId(wa.ProjectInfo info)
        {
            HttpContextRequest request = info as HttpContextRequest;
            // Handles only HttpContextRequest inputs in secondary mode; anything else returns
            // without logging.
            if (request != null && IisVersionChecks.IsSecondaryMode())
            {
                try
                {
                    // If HOME is not defined, the placeholder stays literal, File.Exists returns
                    // false and nothing is logged.
                    string webConfigPath = Environment.ExpandEnvironmentVariables("%HOME%\\site\\wwwroot\\web.config");
                    if (File.Exists(webConfigPath))
                    {
                        using (FileStream stream = File.OpenRead(webConfigPath))
                        {
                            Guid? projectId = ReadProjectId(stream);
                            if (projectId.HasValue)
                            {
                                TraceHelper.LogInfoEvent(request.SiteName, request.UserName, string.Format(CultureInfo.CurrentCulture, ProjectIdFormat, projectId.ToString()));
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any failure, including I/O errors, is logged as an info event and does not
                    // propagate to the caller.
                    TraceHelper.LogInfoEvent(request.SiteName, request.UserName, string.Format(CultureInfo.CurrentCulture, "Failed to get info about VS Guid from WebConfig with exception: {0}", ex.ToString()));
                }
            }
        }

        /// <summary>
        /// Any exception from the Guid constructor, for example on "abc", yields false with
        /// Guid.Empty.
        /// </summary>
        private static bool TryParseGuid(string value, out Guid result)
        {
            try
            {
                result = new Guid(value);
                return true;
            }
            catch
            {
                result = Guid.Empty;
                return false;
            }
        }
    }
}
