using System.Collections.Generic;
using Deployment.Smo;
using Scripting;
using SettingsCollections;

namespace v
{
    /// <summary>
    /// Plans the script of a whole database: which of its objects are scripted, in which order
    /// (tables before the views over them), and with which of the provider's settings.
    /// </summary>
    internal class ScriptPlanner
    {
        private SmoObjectWrapper _database;
        private bool _scriptDatabase;
        private readonly List<object> _objects = new List<object>();
        private SettingsCollection _settings;
        private Dictionary<string, string> _options;

        /// <summary>The database to script.</summary>
        internal void SetDatabase(SmoObjectWrapper database)
        {
            _database = database;
        }

        /// <summary>Whether the database itself is scripted first.</summary>
        internal void SetScriptDatabase(bool scriptDatabase)
        {
            _scriptDatabase = scriptDatabase;
        }

        /// <summary>
        /// Takes the database's tables and, when all objects are copied, its views. (A SQL Azure
        /// target takes the same objects here: the database has no users or roles to leave out.)
        /// </summary>
        internal void SelectObjects(bool copyAllObjects, bool isSqlAzure)
        {
            _objects.Clear();
            _objects.AddRange(_database.Tables.Values);
            if (copyAllObjects)
            {
                _objects.AddRange(_database.Views.Values);
            }
        }

        /// <summary>The provider's settings that set scripting options of the same name.</summary>
        internal void SetOptions(SettingsCollection settings, Dictionary<string, string> options)
        {
            _settings = settings;
            _options = options;
        }

        /// <summary>
        /// The planned objects' script under the options given (with the provider's settings).
        /// </summary>
        internal IEnumerable<string> Script(ScriptingOptionsWrapper options)
        {
            if (_settings != null)
            {
                options.ApplyOptions(_settings, _options);
            }
            vj.ScriptBuilder script = new vj.ScriptBuilder();
            if (_scriptDatabase)
            {
                script.AddLines(_database.ScriptCurrent(options));
            }
            foreach (object item in _objects)
            {
                script.Add((IEnumerable<string>)yx.EnvironmentInfo.InvokeMethod(item, "EnumScript", new object[] { options.ScriptingOptionsObject }));
            }
            return script;
        }
    }
}
