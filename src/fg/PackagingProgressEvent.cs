using System.Diagnostics;

namespace fg
{
    /// <summary>
    /// Traced for each file written into a package: its number, the count of files and its name.
    /// </summary>
    internal class PackagingProgressEvent : Tracing3.TraceEvent
    {
        private readonly int _number;
        private readonly int _count;
        private readonly string _entryName;

        public PackagingProgressEvent(int number, int count, string entryName)
            : base(TraceLevel.Verbose)
        {
            _number = number;
            _count = count;
            _entryName = entryName;
        }

        public override string Message
        {
            get { return an.StringFormatter.Format(Deployment.Resources.StringResources.DeploymentPackageSerializationEventArgs, _number, _count, _entryName); }
        }
    }
}
