namespace Deployment.Sync
{
    /// <summary>
    /// How a sync treats parameters.
    /// </summary>
    public class ParameterOptions
    {
        /// <summary>
        /// 0: the destination need not declare parameters; any other value: a destination that
        /// declares none fails the sync (the Parameterization rule checks it before the sync).
        /// </summary>
        public int Mode { get; set; }
    }
}
