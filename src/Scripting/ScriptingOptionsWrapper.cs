/*
 * Holds a scripting-options object created by reflection from the type EnvironmentInfo supplies,
 * and sets its properties by name through EnvironmentInfo.SetProperty. A copy is made by passing
 * an existing wrapper's object to that type's constructor; the drop scripter uses this to start
 * from the main options. Any failure to create the object is reported as a load error naming the
 * SMO ScriptingOptions type.
 */
namespace Scripting
{
	using System;
	using System.Collections.Generic;
	using System.Diagnostics.CodeAnalysis;

	/// <summary> 
	/// This is a wrapper class for SMO type
	/// Microsoft.SqlServer.Management.Smo.ScriptingOptions so that this code can execute against
	/// whatever version of the SMO dlls we can find
	/// </summary>
	internal class ScriptingOptionsWrapper
	{
		private object scriptingOptions;

		internal ScriptingOptionsWrapper()
		{
            try
            {
                this.scriptingOptions = Activator.CreateInstance(yx.EnvironmentInfo.ScriptingOptionsType);
                
			}
            catch (Exception e)
            {
                throw yx.EnvironmentInfo.CreateLoadException(e, "Microsoft.SqlServer.Management.Smo.ScriptingOptions");
            }
		}
		internal ScriptingOptionsWrapper(ScriptingOptionsWrapper obj)
		{
            try
            {
                this.scriptingOptions = Activator.CreateInstance(yx.EnvironmentInfo.ScriptingOptionsType, new object[] { obj.scriptingOptions });
			}
            catch (Exception e)
            {
                throw yx.EnvironmentInfo.CreateLoadException(e, "Microsoft.SqlServer.Management.Smo.ScriptingOptions");
            }
		}
		
		internal void ApplyOptions(SettingsCollections.SettingsCollection settings, Dictionary<string, string> options)
		{
			// Only keys listed in options are considered, and only those whose setting value is
			// non-null are applied, with the key used as the property name. The dictionary's own
			// values are never used.
			foreach (KeyValuePair<string, string> kvp in options)
			{
				if (settings[kvp.Key].Value != null)
				{
                    // Passed by ref, so SetProperty may replace the stored object.
                    yx.EnvironmentInfo.SetProperty(yx.EnvironmentInfo.ScriptingOptionsType, kvp.Key, ref this.scriptingOptions, settings[kvp.Key].Value);
				}
			}
		}

		internal void SetOption(string property, bool value)
		{
            yx.EnvironmentInfo.SetProperty(yx.EnvironmentInfo.ScriptingOptionsType, property, ref this.scriptingOptions, value);
        }

		internal object ScriptingOptionsObject
		{
			get
			{
				return this.scriptingOptions;
			}
		}
	}
}
