/*
 * Carries out FTP operations for deployment: creating and removing directories, deleting files,
 * streaming downloads and uploads, probing a directory and reading one listing entry. Every
 * request is built by GetRequest from a URI and the deployment context. Requests that wait for a
 * response go through GetFtpResponse, which hands WebException failures to
 * ConvertStatusToException for a DeploymentErrorException code and wraps any other failure in a
 * DeploymentException naming the URI. Streams handed back to callers become theirs to dispose.
 */
namespace FtpTransport
{
    using Deployment.Session;
    using Deployment2;
    using FileEntries;
    using Keys;
    using Streams;
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Net;
    using System.Text.RegularExpressions;

    internal static class FtpHelper
    {
        private static Regex DosFormatExpression = new Regex("([\\d-:\\s]*)([A|P]M)\\s*(<DIR>)\\s([^$]*)$", RegexOptions.IgnoreCase);
        /// <summary>
        /// Captures, in order, the date and time text, AM or PM, an optional number read as the
        /// size, and the rest of the line as the name; GetListedItem depends on this group order.
        /// </summary>
        private static Regex UnixFormatExpression = new Regex("([\\d-:\\s]*)([A|P]M)\\s*([0-9]*)\\s([^$]*)", RegexOptions.IgnoreCase);

        /// <summary>
        /// Each request uses passive mode and binary transfer and closes its connection after the
        /// response. The context's SiteName fills the user name and its ServiceUrl the password.
        /// </summary>
        private static FtpWebRequest GetRequest(string uri, string username, string password)
        {
            FtpWebRequest request = WebRequest.Create(uri) as FtpWebRequest;
            request.Credentials = new NetworkCredential(username, password);
            request.UsePassive = true;
            request.UseBinary = true;
            request.KeepAlive = false;
            return request;
        }

        /// <summary>
        /// Joins host and path with '/', or uses host alone when path is empty, sends MKD, and
        /// disposes the response at once; failures surface as exceptions from GetFtpResponse.
        /// </summary>
        internal static void CreateDirectory(DeploymentContext context, string host, string path, bool includesContent)
        {
            string uri;
            if (!string.IsNullOrEmpty(path))
            {
                uri = host + "/" + path;
            }
            else
            {
                uri = host;
            }
            FtpWebRequest request = GetRequest(uri, context.SiteName, context.ServiceUrl);
            request.Method = WebRequestMethods.Ftp.MakeDirectory;
            using (FtpWebResponse response = GetFtpResponse(request))
            {
            }
        }

        /// <summary>
        /// Same pattern as CreateDirectory, with RMD.
        /// </summary>
        internal static void RemoveDirectory(DeploymentContext context, string host, string path, bool includesContent)
        {
            string uri;
            if (!string.IsNullOrEmpty(path))
            {
                uri = host + "/" + path;
            }
            else
            {
                uri = host;
            }
            FtpWebRequest request = GetRequest(uri, context.SiteName, context.ServiceUrl);
            request.Method = WebRequestMethods.Ftp.RemoveDirectory;
            using (FtpWebResponse response = GetFtpResponse(request))
            {
            }
        }

        /// <summary>
        /// Same pattern with DELE; a 550 reply surfaces as DeploymentErrorException with
        /// KeyCode.FileNotFound.
        /// </summary>
        internal static void DeleteFile(DeploymentContext context, string host, string path, bool includesContent)
        {
            string uri;
            if (!string.IsNullOrEmpty(path))
            {
                uri = host + "/" + path;
            }
            else
            {
                uri = host;
            }
            FtpWebRequest request = GetRequest(uri, context.SiteName, context.ServiceUrl);
            request.Method = WebRequestMethods.Ftp.DeleteFile;
            using (FtpWebResponse response = GetFtpResponse(request))
            {
            }
        }

        /// <summary>
        /// The caller owns the returned response stream and must dispose it.
        /// </summary>
        internal static Stream OpenDownloadStream(DeploymentContext context, string url)
        {
            FtpWebRequest request = GetRequest(url, context.SiteName, context.ServiceUrl);
            request.Method = WebRequestMethods.Ftp.DownloadFile;
            request.KeepAlive = false;
            return GetFtpResponse(request).GetResponseStream();
        }

        /// <summary>
        /// Appends filename to url when given, then copies streamToUpload into the request stream,
        /// which is closed before returning.
        /// </summary>
        internal static void UploadFile(DeploymentContext context, string url, string filename, Stream streamToUpload)
        {
            string requestUriString;
            if (!string.IsNullOrEmpty(filename))
            {
                requestUriString = url + "/" + filename;
            }
            else
            {
                requestUriString = url;
            }
            FtpWebRequest request = GetRequest(requestUriString, context.SiteName, context.ServiceUrl);
            request.Method = WebRequestMethods.Ftp.UploadFile;
            using (Stream stream = request.GetRequestStream())
            {
                StreamHelper.CopyStream(streamToUpload, stream);
            }
        }

        /// <summary>
        /// The caller writes the file content to the returned stream and must dispose it to end the
        /// upload.
        /// </summary>
        internal static Stream OpenUploadStream(DeploymentContext context, string url)
        {
            FtpWebRequest request = GetRequest(url, context.SiteName, context.ServiceUrl);
            request.Method = WebRequestMethods.Ftp.UploadFile;
            return request.GetRequestStream();
        }

        /// <summary>
        /// A successful detailed listing counts as proof the directory exists. Every WebException,
        /// connection failures included, becomes a DeploymentErrorException and reads as false;
        /// other failures still throw.
        /// </summary>
        internal static bool DirectoryExists(DeploymentContext context, string url)
        {
            FtpWebRequest request = GetRequest(url, context.SiteName, context.ServiceUrl);
            request.Method = WebRequestMethods.Ftp.ListDirectoryDetails;
            try
            {
                using (FtpWebResponse response = GetFtpResponse(request))
                {
                }
                return true;
            }
            catch (DeploymentErrorException)
            {
                return false;
            }
        }

        internal static FileEntry GetListedItem(DeploymentContext context, string url)
        {
            FtpWebRequest request = GetRequest(url, context.SiteName, context.ServiceUrl);
            List<string> folderContent = new List<string>();
            request.Method = WebRequestMethods.Ftp.ListDirectoryDetails;
            using (FtpWebResponse response = GetFtpResponse(request))
            {
                using (Stream stream = response.GetResponseStream())
                {
                    using (StreamReader reader = new StreamReader(stream))
                    {
                        while (!reader.EndOfStream)
                        {
                            folderContent.Add(reader.ReadLine());
                        }
                    }
                }
            }
            // Only the first listing line is parsed. The date is parsed with the invariant
            // culture, matching the month-first listing format.
            if ((folderContent.Count > 0) && UnixFormatExpression.IsMatch(folderContent[0]))
            {
                Match match = UnixFormatExpression.Match(folderContent[0]);
                // The expression has four groups, so Groups.Count is 5 with group 0. A missing
                // size becomes 0, and the trimmed name is appended to url; a date DateTime.Parse
                // rejects throws FormatException.
                if (match.Success && (match.Groups.Count == 5))
                {
                    string date = match.Groups[1].Value + " " + match.Groups[2].Value;
                    int num;
                    if (!int.TryParse(match.Groups[3].Value, out num))
                    {
                        num = 0;
                    }
                    return new FileEntry(url + "/" + match.Groups[4].Value.Trim(), DateTime.Parse(date, CultureInfo.InvariantCulture), num);
                }
            }
            // An empty listing, or a first line that does not match, gives null.
            return null;
        }

        /// <summary>
        /// Routes every response through one place so callers see only DeploymentException types: a
        /// WebException is translated by its status, and anything else is wrapped with the request
        /// URI.
        /// </summary>
        private static FtpWebResponse GetFtpResponse(FtpWebRequest request)
        {
            FtpWebResponse response;
            try
            {
                response = (FtpWebResponse)request.GetResponse();
            }
            catch (WebException exception)
            {
                throw ConvertStatusToException(exception, request.RequestUri);
            }
            catch (Exception exception2)
            {
                throw new Microsoft.Web.Deployment.DeploymentException(exception2, "ftp request failure :{0}", new object[] { request.RequestUri });
            }
            return response;
        }

        /// <summary>
        /// For protocol errors the FTP reply decides: 332, 530 and 532 mean not logged in, 450 file
        /// busy and 550 file not found; other replies, or no response, give ProtocolError. Statuses
        /// not listed give Unknown.
        /// </summary>
        private static Microsoft.Web.Deployment.DeploymentException ConvertStatusToException(WebException webexception, Uri requestUri)
        {
            switch (webexception.Status)
            {
                case WebExceptionStatus.NameResolutionFailure:
                    return new DeploymentErrorException(KeyCode.NameResolutionFailure);

                case WebExceptionStatus.ConnectFailure:
                    return new DeploymentErrorException(KeyCode.ConnectFailure);

                case WebExceptionStatus.ProtocolError:
                    if (webexception.Response != null)
                    {
                        switch (((FtpWebResponse)webexception.Response).StatusCode)
                        {
                            case FtpStatusCode.NeedLoginAccount:
                            case FtpStatusCode.NotLoggedIn:
                            case FtpStatusCode.AccountNeeded:
                                return new DeploymentErrorException(KeyCode.NotLoggedIn);

                            case FtpStatusCode.ActionNotTakenFileUnavailableOrBusy:
                                return new DeploymentErrorException(KeyCode.FileUnavailable);

                            case FtpStatusCode.ActionNotTakenFileUnavailable:
                                return new DeploymentErrorException(KeyCode.FileNotFound);
                        }
                    }
                    return new DeploymentErrorException(KeyCode.ProtocolError);

                case WebExceptionStatus.ServerProtocolViolation:
                    return new DeploymentErrorException(KeyCode.ServerProtocolViolation);
            }
            return new DeploymentErrorException(KeyCode.Unknown);
        }
    }
}
