using ip;
using Visibility;

namespace ru
{
    /// <summary>
    /// The base of the initializers a library caller makes once before it uses the engine: it sets
    /// the registry's operation mode for the whole process.
    /// </summary>
    public abstract class aej
    {
        protected aej(Visibility2 operationMode)
        {
            DeploymentProviderRegistry.OperationMode = operationMode;
        }
    }
}
