/*
 * A parameterization event for a resolved path that also records a parameter name. Message puts
 * the event name, position, resolved path and parameter name, in that order, into the warning
 * resource text.
 */
using an;
using Deployment.Resources;
using pa;
using Sequences;

namespace App.Messages
{
    internal class ProviderMessage : ResolvedPathEvent
    {
        private string _parameterName;

        public ProviderMessage(string eventName, int position, string resolvedPath, string parameterName) : base(SequenceKind.Parameterization, eventName, position, resolvedPath)
        {
            _parameterName = parameterName;
        }

        public override string Message
        {
            get { return StringFormatter.Format(StringResources.WarningParameterizationOfObject, new object[] { EventName, Position, ResolvedPath, _parameterName }); }
        }
    }
}
