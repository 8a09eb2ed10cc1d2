using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Deployment.Resources;
using Keys;

namespace yx
{
    /// <summary>
    /// Loads the database libraries the providers reach by reflection: SQL Server's management
    /// objects (SMO), DacFx and the SQL CE scripter, all of them here the stand-in assembly
    /// SqlServer (stubs/SqlServer) beside the program, and reaches their members.
    /// </summary>
    internal static class EnvironmentInfo
    {
        internal const string SqlServerAssemblyName = "SqlServer";
        private static Assembly sqlServerAssembly;

        /// <summary>
        /// The stand-in assembly, loaded once; a load failure is a DeploymentErrorException.
        /// </summary>
        private static Assembly SqlServerAssembly
        {
            get
            {
                if (sqlServerAssembly == null)
                {
                    try
                    {
                        sqlServerAssembly = LoadAssembly(SqlServerAssemblyName);
                    }
                    catch (Exception e)
                    {
                        throw CreateLoadException(e, SqlServerAssemblyName);
                    }
                }
                return sqlServerAssembly;
            }
        }

        internal static Assembly SmoAssembly { get { return SqlServerAssembly; } }

        internal static Assembly SmoEnumAssembly { get { return SqlServerAssembly; } }

        internal static Assembly DacFxAssembly { get { return SqlServerAssembly; } }

        internal static Assembly DacFxExtensionsAssembly { get { return SqlServerAssembly; } }

        internal static Assembly DacFxDeploymentAssembly { get { return SqlServerAssembly; } }

        internal static Assembly ScriptDomAssembly { get { return SqlServerAssembly; } }

        internal static Assembly SqlClrTypesAssembly { get { return SqlServerAssembly; } }

        /// <summary>The SQL CE scripter's types.</summary>
        internal static Assembly ScriptingTypesType { get { return SqlServerAssembly; } }

        internal static Type ServerType { get { return GetType(SmoAssembly, "Microsoft.SqlServer.Management.Smo.Server"); } }

        internal static Type DatabaseType { get { return GetType(SmoAssembly, "Microsoft.SqlServer.Management.Smo.Database"); } }

        /// <summary>SMO's ScriptingOptions.</summary>
        internal static Type ScriptingOptionsType { get { return GetType(SmoAssembly, "Microsoft.SqlServer.Management.Smo.ScriptingOptions"); } }

        internal static Type DacServicesType { get { return GetType(DacFxAssembly, "Microsoft.SqlServer.Dac.DacServices"); } }

        internal static Type DacPackageType { get { return GetType(DacFxAssembly, "Microsoft.SqlServer.Dac.DacPackage"); } }

        internal static Type PublishOptionsType { get { return GetType(DacFxAssembly, "Microsoft.SqlServer.Dac.DacDeployOptions"); } }

        /// <summary>The tables whose rows an extract takes: (schema, table) pairs.</summary>
        internal static Type DacDeploymentServicesType { get { return typeof(List<Tuple<string, string>>); } }

        internal static Type PackageObjectIdType { get { return typeof(Tuple<string, string>); } }

        internal static Type ScriptOptionsType { get { return GetType(ScriptingTypesType, "Microsoft.SqlServerCe.Management.Scripting.ScriptOptions"); } }

        internal static Type ScriptSourceFactoryType { get { return GetType(ScriptingTypesType, "Microsoft.SqlServerCe.Management.Scripting.ScriptSourceFactory"); } }

        internal static Type ScriptPublishModelType { get { return GetType(ScriptingTypesType, "Microsoft.SqlServerCe.Management.Scripting.SqlScriptPublishModel"); } }

        private static Type GetType(Assembly assembly, string name)
        {
            try
            {
                return assembly.GetType(name, true);
            }
            catch (Exception e)
            {
                throw CreateLoadException(e, name);
            }
        }

        /// <summary>
        /// A type or assembly that could not be loaded or made, as a deployment error naming it.
        /// </summary>
        internal static Deployment2.DeploymentErrorException CreateLoadException(Exception e, string name)
        {
            if (e is TargetInvocationException && e.InnerException != null)
            {
                e = e.InnerException;
            }
            return e as Deployment2.DeploymentErrorException ?? new Deployment2.DeploymentErrorException(KeyCode.DacFxNotFound, e, an.StringFormatter.Format(StringResources.AssemblyLoadFailed, new object[] { name }));
        }

        /// <summary>
        /// The objects of a collection property, by their Name.
        /// </summary>
        internal static Dictionary<string, object> GetCollection(Type type, string property, object target)
        {
            Dictionary<string, object> items = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            foreach (object item in (IEnumerable)GetProperty(type, property, target))
            {
                items[(string)GetProperty(item.GetType(), "Name", item)] = item;
            }
            return items;
        }

        /// <summary>
        /// The item of that key in a collection property.
        /// </summary>
        internal static object GetReflectionObject(Type type, string property, string key, object target)
        {
            object collection = GetProperty(type, property, target);
            return collection.GetType().GetProperty("Item", new Type[] { typeof(string) }).GetValue(collection, new object[] { key });
        }

        internal static object GetProperty(Type type, string property, object target)
        {
            return type.GetProperty(property, BindingFlags.Public | BindingFlags.Instance).GetValue(target, null);
        }

        /// <summary>
        /// Sets a public property; the value is converted to the property's type (an enum from its
        /// name).
        /// </summary>
        internal static void SetProperty(Type type, string property, ref object target, object value)
        {
            PropertyInfo info = type.GetProperty(property, BindingFlags.Public | BindingFlags.Instance);
            if (value != null && !info.PropertyType.IsInstanceOfType(value))
            {
                value = info.PropertyType.IsEnum ? Enum.Parse(info.PropertyType, value.ToString(), true) : Convert.ChangeType(value, info.PropertyType, System.Globalization.CultureInfo.InvariantCulture);
            }
            info.SetValue(target, value, null);
        }

        internal static object GetEnumValue(Assembly assembly, string typeName, string name)
        {
            return Enum.Parse(GetType(assembly, typeName), name);
        }

        internal static object InvokeMethod(object target, string method, object[] args)
        {
            return Invoke(target.GetType(), method, target, args);
        }

        internal static object CallStatic(Type type, string method, object[] args)
        {
            return Invoke(type, method, null, args);
        }

        /// <summary>
        /// Calls the method of that name taking as many arguments; an error the method throws is
        /// thrown as it is.
        /// </summary>
        private static object Invoke(Type type, string method, object target, object[] args)
        {
            int count = args == null ? 0 : args.Length;
            MethodInfo info = Array.Find(type.GetMethods(), m => m.Name == method && m.GetParameters().Length == count);
            try
            {
                return info.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        /// <summary>
        /// DacServices.Extract: the extract target Default takes the library's default options.
        /// </summary>
        internal static void InvokeExtract(object dacServices, object[] args)
        {
            object[] values = (object[])args.Clone();
            for (int i = 0; i < values.Length; i++)
            {
                if (values[i] is aae.DacExtractTarget)
                {
                    values[i] = null;
                }
            }
            InvokeMethod(dacServices, "Extract", values);
        }

        /// <summary>
        /// Hands an event of the instance to the handler's method of that name.
        /// </summary>
        internal static void AddEventHandler(Type type, string eventName, string methodName, object handler, object instance)
        {
            EventInfo info = type.GetEvent(eventName);
            MethodInfo method = handler.GetType().GetMethod(methodName, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
            info.AddEventHandler(instance, Delegate.CreateDelegate(info.EventHandlerType, handler, method));
        }

        /// <summary>
        /// A verbose line of the program's trace.
        /// </summary>
        internal static void TraceVerbose(string format, params object[] args)
        {
            System.Diagnostics.Trace.WriteLine(an.StringFormatter.FormatInvariant(format, args));
        }

        internal static PropertyInfo[] GetDeclaredProperties(Type type)
        {
            return type.GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
        }
        /// <summary>
        /// True on Windows 8 (NT 6.2) and later.
        /// </summary>
        internal static bool IsWindows8OrLater
        {
            get
            {
                OperatingSystem os = Environment.OSVersion;
                return os.Platform == PlatformID.Win32NT && os.Version >= new Version(6, 2);
            }
        }

        /// <summary>
        /// The assembly of that (full or simple) name, from the program's folder or the GAC.
        /// </summary>
        internal static Assembly LoadAssembly(string name)
        {
            return Assembly.Load(name);
        }
    }
}
