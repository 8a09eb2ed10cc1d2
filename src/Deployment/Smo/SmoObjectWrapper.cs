/*
 * Wraps one late-bound SQL Server Management Objects database object and reaches all of its
 * members through yx.EnvironmentInfo reflection calls. Named child collections are fetched lazily
 * into name-keyed dictionaries and cached. BuildScript resolves requested names against Tables and
 * FindObjects and collects their scripts into a ScriptBuilder. The other methods act on the
 * wrapped object itself: scripting it, setting single-user access, applying that through an Alter
 * that rolls back immediately, or dropping it. SMO type and member names are passed as strings, so
 * they are checked only at run time.
 */
namespace Deployment.Smo {
    internal partial class SmoObjectWrapper {
        /// <summary>
        /// These fields cache the collection properties below and stay null until first read. If
        /// GetCollection returns null, the field stays null and the next read calls GetCollection
        /// again.
        /// </summary>
        private System.Collections.Generic.Dictionary<string, object> rules;
        private System.Collections.Generic.Dictionary<string, object> storedProcedures;
        private System.Collections.Generic.Dictionary<string, object> synonyms;
        private System.Collections.Generic.Dictionary<string, object> tables;
        private System.Collections.Generic.Dictionary<string, object> userDefinedAggregates;
        private System.Collections.Generic.Dictionary<string, object> userDefinedTypes;
        private System.Collections.Generic.Dictionary<string, object> userDefinedDataTypes;
        private System.Collections.Generic.Dictionary<string, object> userDefinedFunctions;
        private System.Collections.Generic.Dictionary<string, object> xmlSchemaCollections;
        private System.Collections.Generic.Dictionary<string, object> views;
        private System.Collections.Generic.Dictionary<string, object> roles;
        private System.Collections.Generic.Dictionary<string, object> triggers;
        private System.Collections.Generic.Dictionary<string, object> schemas;
        private System.Collections.Generic.Dictionary<string, object> users;
        /// <summary>
        /// Replaced through the ref argument in SetSingleUserAccess, so SmoObject can return a
        /// different instance after that call.
        /// </summary>
        private object smoObject;
        /// <summary>
        /// Read through ObjectName for the not-found and scripting error messages.
        /// </summary>
        private string objectName;
        /// <summary>
        /// Wraps a late-bound management object. All access goes through reflection helpers, so no
        /// compile-time reference to the management assemblies is needed here.
        /// </summary>
        internal SmoObjectWrapper(string objectName, object smoObject) {
            this.objectName = objectName;
            this.smoObject = smoObject;
        }
        /// <summary>
        /// Each collection is fetched on first access and then cached for the wrapper's lifetime.
        /// Objects created or dropped in the database afterwards are not reflected until a new
        /// wrapper is made.
        /// </summary>
        internal System.Collections.Generic.Dictionary<string, object> Rules {
            get {
                if ((rules == null)) {
                    // Each collection property passes the name of an SMO collection property
                    // together with DatabaseType, so that string must match the member on the
                    // wrapped type.
                    rules = yx.EnvironmentInfo.GetCollection(yx.EnvironmentInfo.DatabaseType, "Rules", smoObject);
                }
                return rules;
            }
        }
        internal System.Collections.Generic.Dictionary<string, object> StoredProcedures {
            get {
                if ((storedProcedures == null)) {
                    storedProcedures = yx.EnvironmentInfo.GetCollection(yx.EnvironmentInfo.DatabaseType, "StoredProcedures", smoObject);
                }
                return storedProcedures;
            }
        }
        internal System.Collections.Generic.Dictionary<string, object> Synonyms {
            get {
                if ((synonyms == null)) {
                    synonyms = yx.EnvironmentInfo.GetCollection(yx.EnvironmentInfo.DatabaseType, "Synonyms", smoObject);
                }
                return synonyms;
            }
        }
        internal System.Collections.Generic.Dictionary<string, object> Tables {
            get {
                if ((tables == null)) {
                    // BuildScript reads Tables for every name. The first BuildScript call pays for
                    // the table fetch, and later calls reuse the cached result.
                    tables = yx.EnvironmentInfo.GetCollection(yx.EnvironmentInfo.DatabaseType, "Tables", smoObject);
                }
                return tables;
            }
        }
        internal System.Collections.Generic.Dictionary<string, object> UserDefinedAggregates {
            get {
                if ((userDefinedAggregates == null)) {
                    userDefinedAggregates = yx.EnvironmentInfo.GetCollection(yx.EnvironmentInfo.DatabaseType, "UserDefinedAggregates", smoObject);
                }
                return userDefinedAggregates;
            }
        }
        internal System.Collections.Generic.Dictionary<string, object> UserDefinedTypes {
            get {
                if ((userDefinedTypes == null)) {
                    userDefinedTypes = yx.EnvironmentInfo.GetCollection(yx.EnvironmentInfo.DatabaseType, "UserDefinedTypes", smoObject);
                }
                return userDefinedTypes;
            }
        }
        internal System.Collections.Generic.Dictionary<string, object> UserDefinedFunctions {
            get {
                if ((userDefinedFunctions == null)) {
                    userDefinedFunctions = yx.EnvironmentInfo.GetCollection(yx.EnvironmentInfo.DatabaseType, "UserDefinedFunctions", smoObject);
                }
                return userDefinedFunctions;
            }
        }
        internal System.Collections.Generic.Dictionary<string, object> UserDefinedDataTypes {
            get {
                if ((userDefinedDataTypes == null)) {
                    userDefinedDataTypes = yx.EnvironmentInfo.GetCollection(yx.EnvironmentInfo.DatabaseType, "UserDefinedDataTypes", smoObject);
                }
                return userDefinedDataTypes;
            }
        }
        internal System.Collections.Generic.Dictionary<string, object> XmlSchemaCollections {
            get {
                if ((xmlSchemaCollections == null)) {
                    xmlSchemaCollections = yx.EnvironmentInfo.GetCollection(yx.EnvironmentInfo.DatabaseType, "XmlSchemaCollections", smoObject);
                }
                return xmlSchemaCollections;
            }
        }
        internal System.Collections.Generic.Dictionary<string, object> Views {
            get {
                if ((views == null)) {
                    views = yx.EnvironmentInfo.GetCollection(yx.EnvironmentInfo.DatabaseType, "Views", smoObject);
                }
                return views;
            }
        }
        internal System.Collections.Generic.Dictionary<string, object> Roles {
            get {
                if ((roles == null)) {
                    roles = yx.EnvironmentInfo.GetCollection(yx.EnvironmentInfo.DatabaseType, "Roles", smoObject);
                }
                return roles;
            }
        }
        internal System.Collections.Generic.Dictionary<string, object> Schemas {
            get {
                if ((schemas == null)) {
                    schemas = yx.EnvironmentInfo.GetCollection(yx.EnvironmentInfo.DatabaseType, "Schemas", smoObject);
                }
                return schemas;
            }
        }
        internal System.Collections.Generic.Dictionary<string, object> Triggers {
            get {
                if ((triggers == null)) {
                    triggers = yx.EnvironmentInfo.GetCollection(yx.EnvironmentInfo.DatabaseType, "Triggers", smoObject);
                }
                return triggers;
            }
        }
        internal System.Collections.Generic.Dictionary<string, object> Users {
            get {
                if ((users == null)) {
                    users = yx.EnvironmentInfo.GetCollection(yx.EnvironmentInfo.DatabaseType, "Users", smoObject);
                }
                return users;
            }
        }
        /// <summary>
        /// A null or non-StringCollection result from Script is turned into a scripting failure
        /// that names the object.
        /// </summary>
        private System.Collections.Specialized.StringCollection ScriptObject(object target, object options, string name) {
            // The options object is the single argument to Script; name is used only in the error
            // message.
            System.Collections.Specialized.StringCollection script = (yx.EnvironmentInfo.InvokeMethod(target, "Script", new object[] {
                        options}) as System.Collections.Specialized.StringCollection);
            if ((script == null)) {
                throw new Deployment2.DeploymentErrorException(Keys.KeyCode.SmoScriptFailed, Deployment.Resources.StringResources.FailedToGenerateScriptUsingSMO, new object[] {
                            name});
            }
            return script;
        }
        /// <summary>
        /// Same contract as ScriptObject, but invokes EnumScript and expects a string sequence.
        /// </summary>
        private System.Collections.Generic.IEnumerable<string> EnumScriptObject(object target, object options, string name) {
            // The sequence is returned to the caller unchanged.
            System.Collections.Generic.IEnumerable<string> script = (yx.EnvironmentInfo.InvokeMethod(target, "EnumScript", new object[] {
                        options}) as System.Collections.Generic.IEnumerable<string>);
            if ((script == null)) {
                throw new Deployment2.DeploymentErrorException(Keys.KeyCode.SmoScriptFailed, Deployment.Resources.StringResources.FailedToGenerateScriptUsingSMO, new object[] {
                            name});
            }
            return script;
        }
        /// <summary>
        /// For each name, a table match is scripted with EnumScript, and every object from
        /// FindObjects is scripted with Script. A name can match both, and then both scripts are
        /// emitted. When preOptions is given, its script for an object is always emitted before the
        /// main script for that object. A name that matches nothing throws, and the script built so
        /// far is discarded.
        /// </summary>
        internal vj.ScriptBuilder BuildScript(System.Collections.Generic.IEnumerable<string> names, Scripting.ScriptingOptionsWrapper options, Scripting.ScriptingOptionsWrapper preOptions) {
            // Each call uses a new builder, and the builder is returned only after every name has
            // been resolved.
            vj.ScriptBuilder script = new vj.ScriptBuilder();
            // The enumerator is walked by hand and disposed in finally, which matches foreach. A
            // null names throws before any work is done.
            System.Collections.Generic.IEnumerator<string> nameEnumerator = names.GetEnumerator();
            try {
                while (((System.Collections.IEnumerator)(nameEnumerator)).MoveNext()) {
                    string name = nameEnumerator.Current;
                    // found becomes true if either the table lookup or FindObjects matched; it
                    // decides whether the throw below runs.
                    bool found = false;
                    object table;
                    // Example: names is ["Orders"] and preOptions is set, Orders is a table, and
                    // FindObjects also yields one object. The output order is then the table's
                    // pre-script, the table's script, the object's pre-script and the object's
                    // script.
                    if (Tables.TryGetValue(name, out table)) {
                        found = true;
                        if ((preOptions != null)) {
                            script.Add(EnumScriptObject(table, preOptions.ScriptingOptionsObject, name));
                        }
                        // options is read only after a match, so a null options throws
                        // NullReferenceException only when the first match is scripted.
                        script.Add(EnumScriptObject(table, options.ScriptingOptionsObject, name));
                    }
                    // This enumerator is disposed in finally even when scripting throws partway
                    // through.
                    System.Collections.Generic.IEnumerator<object> objectEnumerator = FindObjects(name).GetEnumerator();
                    try {
                        while (((System.Collections.IEnumerator)(objectEnumerator)).MoveNext()) {
                            object item = objectEnumerator.Current;
                            found = true;
                            if ((preOptions != null)) {
                                // Object scripts go in through AddLines and table scripts through
                                // Add; both paths feed the same builder in call order.
                                script.AddLines(ScriptObject(item, preOptions.ScriptingOptionsObject, name));
                            }
                            script.AddLines(ScriptObject(item, options.ScriptingOptionsObject, name));
                        }
                    }
                    finally {
                        if ((object)objectEnumerator != null) {
                            ((System.IDisposable)(objectEnumerator)).Dispose();
                        }
                    }
                    // The error carries both the requested name and the wrapper's ObjectName.
                    if ((found == false)) {
                        throw new Microsoft.Web.Deployment.DeploymentException(Deployment.Resources.StringResources.SqlObjectNotFoundInDatabase, new object[] {
                                    name,
                                    ObjectName});
                    }
                }
            }
            finally {
                if ((object)nameEnumerator != null) {
                    ((System.IDisposable)(nameEnumerator)).Dispose();
                }
            }
            return script;
        }
        /// <summary>
        /// The object is passed by reference, so the helper may replace the stored object.
        /// </summary>
        internal void SetSingleUserAccess() {
            // The enum value is looked up by type name and member name in SmoAssembly on every
            // call.
            object userAccess = yx.EnvironmentInfo.GetEnumValue(yx.EnvironmentInfo.SmoAssembly, "Microsoft.SqlServer.Management.Smo.DatabaseUserAccess", "Single");
            // SMO sends property changes to the server only when Alter is called, so this step
            // alone changes only the local object; AlterWithRollback applies it.
            yx.EnvironmentInfo.SetProperty(yx.EnvironmentInfo.DatabaseType, "UserAccess", ref smoObject, userAccess);
        }
        /// <summary>
        /// The termination clause rolls back other sessions' open transactions immediately instead
        /// of waiting for them. Its enum is loaded from a different assembly than the user access
        /// enum.
        /// </summary>
        internal void AlterWithRollback() {
            object terminationClause = yx.EnvironmentInfo.GetEnumValue(yx.EnvironmentInfo.SmoEnumAssembly, "Microsoft.SqlServer.Management.Smo.TerminationClause", "RollbackTransactionsImmediately");
            // The termination clause is Alter's only argument.
            yx.EnvironmentInfo.InvokeMethod(smoObject, "Alter", new object[] {
                        terminationClause});
        }
        internal void Drop() {
            // Drops the object on the server. The cached collections and the stored reference are
            // kept, so reading them afterwards returns data from before the drop.
            yx.EnvironmentInfo.InvokeMethod(smoObject, "Drop", null);
        }
        /// <summary>
        /// Scripts the wrapped object itself. It fails the same way as ScriptObject when no
        /// StringCollection comes back.
        /// </summary>
        internal System.Collections.Specialized.StringCollection ScriptCurrent(Scripting.ScriptingOptionsWrapper options) {
            // This runs the same Script call as ScriptObject, but on smoObject itself. A null
            // options throws before Script runs.
            System.Collections.Specialized.StringCollection script = (yx.EnvironmentInfo.InvokeMethod(smoObject, "Script", new object[] {
                        options.ScriptingOptionsObject}) as System.Collections.Specialized.StringCollection);
            if ((script == null)) {
                throw new Deployment2.DeploymentErrorException(Keys.KeyCode.SmoScriptFailed, Deployment.Resources.StringResources.FailedToGenerateScriptUsingSMO, new object[] {
                            ObjectName});
            }
            return script;
        }
        /// <summary>
        /// Returns whatever object SetSingleUserAccess last stored.
        /// </summary>
        internal object SmoObject {
            get {
                return smoObject;
            }
        }
        internal string ObjectName {
            get {
                return objectName;
            }
        }
    }
}
