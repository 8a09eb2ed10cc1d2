/*
 * An info-level trace event whose Message is rebuilt on each read by formatting a resource string
 * with the two stored names, passing the source name before the destination name.
 */
using System.Diagnostics;
using an;
using Deployment.Resources;
using Tracing3;

namespace App.Diagnostics
{
    internal class TraceMessage : TraceEvent
    {
        private readonly string _destLiBridgeName;
        private readonly string _srcLiBridgeName;

        public TraceMessage(string srcLiBridgeName, string destLiBridgeName) 
            : base(TraceLevel.Info)
        {
            _srcLiBridgeName = srcLiBridgeName;
            _destLiBridgeName = destLiBridgeName;
        }

        public override string Message
        {
            get { return StringFormatter.Format(StringResources.WalkingCertRenewalChain, new object[] { _srcLiBridgeName, _destLiBridgeName }); }
        }

    }
}
