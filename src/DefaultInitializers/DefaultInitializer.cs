/*
 * Creating one builds a public-visibility base and, as a side effect, sets the provider registry's
 * execution mode to local.
 */
namespace DefaultInitializers
{
    public class DefaultInitializer : ru.aej
    {
        public DefaultInitializer()
            : base(Visibility.Visibility2.Public)
        {
            ip.DeploymentProviderRegistry.ExecutionMode = Modes.RunMode.Local;
        }
    }
}
