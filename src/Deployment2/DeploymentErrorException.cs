/*
 * Defines a deployment exception that carries a KeyCode error code and adds a help link derived
 * from that code to its message. HelpLink, HelpLinkText and Message are each built on first read
 * and cached in private fields: HelpLink appends the code's string form after a hash to a fixed
 * address, HelpLinkText formats HelpLink through a resource string, and Message joins the base
 * message with HelpLinkText. Serialization stores only the error code as an integer, and the
 * deserializing constructor clears the cached strings so they are rebuilt from that code.
 */
namespace Deployment2 {
    using System;
    using System.Diagnostics;
    using System.Globalization;
    using System.Runtime.Serialization;
    using System.Security;
    using Deployment.Resources;
    using Keys;
    using Microsoft.Web.Deployment;

    [Serializable]
    public class DeploymentErrorException : DeploymentException, ISerializable {
        private KeyCode _errorCode;
        private const string ExceptionErrorCodeSerializeTag = "DeploymentExceptionErrorCode";
        private string _link;
        private string _linkWithoutHash;
        private string _message;
        private TraceLevel? _traceLevelSetting;

        public KeyCode ErrorCode {
            get { return _errorCode; }
            private set { _errorCode = value; }
        }

        public DeploymentErrorException() {
            // With no code given, the error code is the KeyCode value converted from zero, so
            // HelpLink ends in that value's string form.
            this.ErrorCode = (KeyCode)0;
        }

        public DeploymentErrorException(KeyCode knownError) {
            this.ErrorCode = knownError;
        }

        public DeploymentErrorException(KeyCode knownError, string message) : base(message) {
            this.ErrorCode = knownError;
        }

        public DeploymentErrorException(KeyCode knownError, string message, params object[] messageArgs) :
            base(message, messageArgs) {
            this.ErrorCode = knownError;
        }

        public DeploymentErrorException(KeyCode knownError, Exception innerException, string message) :
            base(message, innerException) {
            this.ErrorCode = knownError;
        }

        public DeploymentErrorException(KeyCode knownError,
            Exception innerException,
            string message,
            params object[] messageArgs) :
            base(innerException, message, messageArgs) {
            this.ErrorCode = knownError;
        }

        protected DeploymentErrorException(SerializationInfo info, StreamingContext context) :
            base(info,context) {
            // Reads the integer written by GetObjectData under the same tag, so both sides must
            // keep using that tag name.
            this.ErrorCode = (KeyCode)info.GetInt32(DeploymentErrorException.ExceptionErrorCodeSerializeTag);
            // Clearing the caches makes HelpLink, HelpLinkText and Message recompute from the
            // restored error code on first access.
            _linkWithoutHash = null;
            _link = null;
            _message = null;
        }

        public override string Message {
            get {
                // The result is cached after the first read, so a later change to HelpLink or
                // HelpLinkText does not alter an already built Message.
                if (_message == null) {

                    // A null or empty base message yields an empty Message with no link appended.
                    if (String.IsNullOrEmpty(base.Message)) {
                        _message = String.Empty;
                    }
                    // if the Message of this exception includes the KnownError link, then we don't need to add it back again,
                    // eg, InnerException case
                    // requires replacement if any inner exception has link appended
                    else if (base.Message.Contains("https://go.microsoft.com/fwlink/?LinkId=221672")) {
                        // The base message already holds a help link; if the inner exception is
                        // also a DeploymentErrorException with a message, its link text is swapped
                        // for this exception's own, so the outermost error code is the one shown.
                        DeploymentErrorException innerException = this.InnerException as DeploymentErrorException;
                        if (innerException != null && !String.IsNullOrEmpty(this.InnerException.Message)) {
                            // we replace the old link with the new link from the most outer-exception
                            _message = base.Message.Replace(innerException.HelpLinkText, this.HelpLinkText);
                        }
                        else {
                            // Otherwise the existing text is kept unchanged, avoiding a second
                            // link.
                            _message = base.Message;
                        }
                    }
                    
                    else {
                        // add the KnownError link and additional error code info
                        _message = base.Message + this.HelpLinkText;
                    }
                }

                return _message;
            }
        }

        /// <summary>
        /// This property returns the granular trace level for web deploy errors.
        /// </summary>
        public TraceLevel? TraceLevelSetting
        {
            get { return _traceLevelSetting; }
            set { _traceLevelSetting = value; }
        }

        public string HelpLinkText {
            get {
                // Built lazily from HelpLink; setting HelpLink after this has been read does not
                // refresh the cached text.
                if (_link == null) {
                    _link = String.Format(CultureInfo.CurrentCulture, StringResources.ERROR_CODE_FWD_LINK_MESG, HelpLink);
                }

                return _link;
            }
            set {
                _link = value;
            }
        }

        public string HelpLink {
            get {
                // Setting HelpLink to null makes the next read rebuild it from ErrorCode.
                if (_linkWithoutHash == null) {
                    _linkWithoutHash = "https://go.microsoft.com/fwlink/?LinkId=221672#" + this.ErrorCode.ToString();
                }

                return _linkWithoutHash;
            }
            set {
                _linkWithoutHash = value;
            }
        }

        [SecurityCriticalAttribute]
        public override void GetObjectData(SerializationInfo info, StreamingContext context) {
            base.GetObjectData(info, context);

            // Only the code is stored because the links and message are derived from it.
            info.AddValue(DeploymentErrorException.ExceptionErrorCodeSerializeTag, (int)this.ErrorCode);
            // We dont need to update links since they will be derived based on the actual error code (ErrorCode).
        }
    }
}
