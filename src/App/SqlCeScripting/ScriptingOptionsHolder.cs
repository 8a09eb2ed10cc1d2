/*
 * Wraps a scripting options object created by reflection from EnvironmentInfo.ScriptOptionsType
 * and sets its properties by name, either one boolean at a time or from the settings whose names
 * appear as keys of an options map.
 */
using System;
using System.Collections.Generic;
using SettingsCollections;
using yx;

namespace App.SqlCeScripting
{
    internal class ScriptingOptionsHolder
    {
        private object _scriptOptions;

        internal ScriptingOptionsHolder()
        {
            try
            {
                // Any failure to create the instance is rethrown as the load exception that
                // EnvironmentInfo builds, naming the SQL Server Compact ScriptOptions type.
                _scriptOptions = Activator.CreateInstance(EnvironmentInfo.ScriptOptionsType);
            }
            catch (Exception ex)
            {
                throw EnvironmentInfo.CreateLoadException(ex, "Microsoft.SqlServerCe.Management.Scripting.ScriptOptions");
            }
        }

        internal void SetOptions(SettingsCollection settings, Dictionary<string, string> options)
        {
            foreach (KeyValuePair<string, string> option in options)
            {
                // Only the dictionary's keys are used and its values are ignored; a setting whose
                // value is null is skipped, which leaves that property of the object unchanged.
                if (settings[option.Key].Value != null)
                {
                    EnvironmentInfo.SetProperty(EnvironmentInfo.ScriptOptionsType, option.Key, ref _scriptOptions, settings[option.Key].Value);
                }
            }
        }

        internal void SetOption(string name, bool value)
        {
            EnvironmentInfo.SetProperty(EnvironmentInfo.ScriptOptionsType, name, ref _scriptOptions, value);
        }

        internal object ScriptOptions
        {
            get { return _scriptOptions; }
        }
    }
}
