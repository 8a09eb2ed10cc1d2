using System;
using System.Runtime.Serialization;
using Deployment2;
using Keys;

namespace zg
{
    /// <summary>
    /// An error with a known code and two texts: the message shown to the user and the detail
    /// that names what was found where.
    /// </summary>
    [Serializable]
    public class DeployException : DeploymentErrorException
    {
        private readonly string _detail;

        public DeployException(KeyCode code, string message, string detail)
            : base(code, message)
        {
            _detail = detail;
        }

        public DeployException(Exception innerException, KeyCode code, string message, string detail)
            : base(code, innerException, message)
        {
            _detail = detail;
        }

        protected DeployException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        public string Detail
        {
            get { return _detail; }
        }
    }
}
