/*
 * Static holder of three shared services. Each getter creates a default implementation on first
 * use unless the setter supplied one earlier.
 */
using AssemblyLoading;
using Reflection;
using Registry;
using rj;
using Services2;
using Services.DeployContext;

namespace Services
{
    /// <summary>
    /// Holds shared services, created on first use unless set beforehand.
    /// </summary>
    internal class ServiceLocator
    {
        private static ServiceBase _firstService;
        private static IAssemblyLoader _secondService;
        private static IRegistryReader _thirdService;

        /// <summary>
        /// Default is a ServiceContext. Setting null makes the next get create a fresh default.
        /// </summary>
        public static ServiceBase FirstService
        {
            get
            {
                if (_firstService == null)
                {
                    _firstService = new ServiceContext();
                }
                return _firstService;
            }
            set
            {
                _firstService = value;
            }
        }

        /// <summary>
        /// Default is an AssemblyWrapper, created on first read unless one was set.
        /// </summary>
        public static IAssemblyLoader SecondService
        {
            get
            {
                if (_secondService == null)
                {
                    _secondService = new AssemblyWrapper();
                }
                return _secondService;
            }
            set
            {
                _secondService = value;
            }
        }

        /// <summary>
        /// Default is a RegistryReader, created on first read unless one was set.
        /// </summary>
        public static IRegistryReader ThirdService
        {
            get
            {
                if (_thirdService == null)
                {
                    _thirdService = new RegistryReader();
                }
                return _thirdService;
            }
            set
            {
                _thirdService = value;
            }
        }
    }
}
