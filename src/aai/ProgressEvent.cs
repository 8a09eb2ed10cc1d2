/*
 * Describes a skip-directive match as a verbose trace event: it keeps the directive's name, the
 * object's name and the absolute path, formats them into the RuleSkipDirective message, and hands
 * the same three to the event data under fixed keys.
 */
using System.Diagnostics;

namespace aai
{
    /// <summary>
    /// Traced when a skip directive keeps an object out of the sync.
    /// </summary>
    internal class ProgressEvent : Tracing3.TraceEvent
    {
        private readonly string _directiveName;
        private readonly string _objectName;
        private readonly string _path;

        internal ProgressEvent(string directiveName, string objectName, string path)
            : base(TraceLevel.Verbose)
        {
            _directiveName = directiveName;
            _objectName = objectName;
            _path = path;
        }

        public override string Message
        {
            // The resource's placeholders are filled in the order directive, object, path.
            get { return an.StringFormatter.Format(Deployment.Resources.StringResources.RuleSkipDirective, _directiveName, _objectName, _path); }
        }

        protected override void CollectEventData()
        {
            // These key names are what consumers of the event data look up, so renaming one breaks
            // them.
            AddEventData("skipDirective", _directiveName);
            AddEventData("objectName", _objectName);
            AddEventData("absolutePath", _path);
        }
    }
}
