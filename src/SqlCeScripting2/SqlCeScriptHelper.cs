namespace SqlCeScripting2
{
    using System;
    using System.Collections.Specialized;
    using System.IO;                // Path
    using System.Xml;               // XmlNodeReader
    using Deployment.Resources;
    using Status;

    /// <summary>
    /// Wrapper around SqlScriptPublishModel (exists in different assemblies). 
    /// It wraps the ScriptingOption object
    /// </summary>
    internal class SqlCeScriptHelper
    {
        private object scriptingObject;

        internal SqlCeScriptHelper(string connectionString, StatusCode providerType)
        {
            // Looks up the ProviderType enum by reflection, using the name of providerType, so the
            // two enums' names must match.
            object type = yx.EnvironmentInfo.GetEnumValue(yx.EnvironmentInfo.ScriptingTypesType, "Microsoft.SqlServerCe.Management.Scripting.ProviderType", providerType.ToString());

            object list = yx.EnvironmentInfo.CallStatic(yx.EnvironmentInfo.ScriptSourceFactoryType, 
                "CreateSource", 
                new object[]
                {
                    connectionString,
                    // Use Ado
                    yx.EnvironmentInfo.GetEnumValue(yx.EnvironmentInfo.ScriptingTypesType, "Microsoft.SqlServerCe.Management.Scripting.ProviderType", StatusCode.Ado.ToString())
                });

            try
            {
                // A failure to create the model is wrapped by EnvironmentInfo, which is given the
                // ScriptingOptions type name.
                scriptingObject = Activator.CreateInstance(yx.EnvironmentInfo.ScriptPublishModelType, new object[] { list /* dataSources*/ });
            }
            catch (Exception e)
            {
                throw yx.EnvironmentInfo.CreateLoadException(e, "Microsoft.SqlServer.Management.Smo.ScriptingOptions");
            }

            object destList = yx.EnvironmentInfo.CallStatic(yx.EnvironmentInfo.ScriptSourceFactoryType, "CreateOfflineDestination", new object[] { type });
            // The field is passed by ref, so it holds whatever object SetPropertyValue leaves
            // there.
            yx.EnvironmentInfo.SetProperty(yx.EnvironmentInfo.ScriptPublishModelType, "Destination", ref scriptingObject, destList);
        }

        /// <summary>
        /// Set all properties in ScriptingOption 
        /// Call ScriptingOption.Script();
        /// </summary>
        /// <param name="scriptOptions"></param>
        /// <returns></returns>
        internal StringCollection GenerateScript(App.SqlCeScripting.ScriptingOptionsHolder scriptOptions)
        {
            yx.EnvironmentInfo.SetProperty(yx.EnvironmentInfo.ScriptPublishModelType, "Options", ref scriptingObject, scriptOptions.ScriptOptions);

            // A null or non-StringCollection result from Script is turned into
            // ScriptGenerationFailed.
            StringCollection collection = yx.EnvironmentInfo.InvokeMethod(ScriptingObject, "Script", null) as StringCollection;

            if (collection == null)
            {
                throw new Deployment2.DeploymentErrorException(Keys.KeyCode.ScriptGenerationFailed, StringResources.FailedToGenerateScriptUsingCEScripter);
            }

            return collection;
        }

        internal object ScriptingObject
        {
            get { return scriptingObject; }
        }

        internal void ValidateSource(string version)
        {
            // no op for sql CE 4.0
        }
    }
}
