/*
 * Carries the kind and name of one package-parameter change as an Info-level trace event, and
 * picks the message text from the kind.
 */
using System.Diagnostics;
using Sequences;

namespace abj
{
    /// <summary>
    /// Traced for each parameter a sync adds to, changes in or removes from a package.
    /// </summary>
    internal class ActionParameterMessage : Tracing3.TraceEvent
    {
        private readonly SequenceKind _kind;
        private readonly string _parameterName;

        internal ActionParameterMessage(SequenceKind kind, string parameterName)
            : base(TraceLevel.Info)
        {
            _kind = kind;
            _parameterName = parameterName;
        }

        internal SequenceKind OperationType
        {
            get { return _kind; }
        }

        internal string Name
        {
            get { return _parameterName; }
        }

        public override string Message
        {
            get
            {
                // Adding is the default, so any kind other than removed or changed is reported as
                // an addition.
                string format = Deployment.Resources.StringResources.AddingParameter;
                if (_kind == SequenceKind.ParameterRemoved)
                {
                    format = Deployment.Resources.StringResources.DeletingParameter;
                }
                else if (_kind == SequenceKind.ParameterChanged)
                {
                    format = Deployment.Resources.StringResources.UpdatingParameter;
                }
                // The single placeholder is filled with the parameter's name.
                return an.StringFormatter.Format(format, _parameterName);
            }
        }
    }
}
