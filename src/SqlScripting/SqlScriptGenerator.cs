/*
 * Builds deployment scripts for a database from provider settings. GenerateDatabaseScript connects
 * to SQL Server, finds the database through SMO, and sets default scripting options with user
 * settings applied over them. It then scripts either the whole database with dependencies or a
 * listed set of objects, optionally preceded by drop statements. GenerateScriptWithSettings does
 * the same through SqlCeScriptHelper. Both turn any failure into a ScriptResult carrying the
 * exception instead of throwing, and both use GO as the batch separator.
 */
namespace SqlScripting
{
	using System;
	using System.Collections.Generic;
	using System.Data.SqlClient;

	using Scripting;

	class SqlScriptGenerator
	{
		public static wd.ScriptResult GenerateDatabaseScript(Providers4.ProviderInfo doo, Deployment.Session.DeploymentContext destObj, SqlConnectionStringBuilder connStrBuilder, string database)
		{
			// Declared outside the try so the catch can close it. On success it is not closed
			// here.
			cr.SqlSessionHandle dependsOnSmoSession = null;
			try
			{
				using (SqlConnection mConnection = new SqlConnection(connStrBuilder.ConnectionString))
				{
					string databaseName = database;
					try
					{
						// If the connection string names no database, the connection is opened to
						// learn the server's current one. Either way the name from the connection
						// replaces the argument, which is kept only if opening fails.
						if (String.IsNullOrEmpty(mConnection.Database))
						{
							mConnection.Open();
						}
						databaseName = mConnection.Database;
					}
					catch { }
					dependsOnSmoSession = new cr.SqlSessionHandle(mConnection);
					Deployment.Smo.SmoObjectWrapper db = new SqlServerAccess.DatabaseLocator(dependsOnSmoSession).GetDatabase(databaseName);
					if (db == null)
					{
						// The error names the database passed in, not the one looked up.
						throw new Microsoft.Web.Deployment.DeploymentException(Deployment.Resources.StringResources.CannotConnectToDatabase, database);
					}

					string objectList = doo.Target.GetSettingValue<string>("objectList", String.Empty);

					// Defaults are set before ApplyOptions, so user settings override them.
					// WithDependencies is a default only when no objectList is given.
					ScriptingOptionsWrapper scriptingOptions = new ScriptingOptionsWrapper();
					// common defaults
					scriptingOptions.SetOption("ScriptSchema", true);    
					scriptingOptions.SetOption("ScriptData", true);   
					scriptingOptions.SetOption("DriAll", true);
					scriptingOptions.SetOption("Triggers", true);
					scriptingOptions.SetOption("Indexes", true);
					scriptingOptions.SetOption("NoFileGroup", true);
					scriptingOptions.SetOption("SchemaQualifyForeignKeysReferences", true);

					if (String.IsNullOrEmpty(objectList))
					{
						scriptingOptions.SetOption("WithDependencies", true);
					}

					scriptingOptions.ApplyOptions(doo.Target, tv.ScriptingOptionSets.SmoScriptingOptions);
					bool scriptDropsFirst = doo.Target.GetSettingValue<bool>("scriptDropsFirst", false);
					bool scriptDrops = doo.Target.GetSettingValue<bool>("scriptDrops", false);

					// Make sure scriptDrops and scriptDropsFirst are mutually exclusive
					if (scriptDropsFirst && scriptDrops)
					{
						throw new Microsoft.Web.Deployment.DeploymentException(Deployment.Resources.StringResources.ProviderSettingsNotCompatible,
											"scriptDrops",
											"scriptDropsFirst",
											"dbFullSql");
					}

					ScriptingOptionsWrapper scriptingOptionsDrop;
					if (scriptDropsFirst)
					{
						// For drops first, DriIncludeSystemNames is set on the main options before
						// the copy, so both the create and drop scripts carry it. The copy then
						// adds ScriptDrops and IncludeIfNotExists.
						scriptingOptions.SetOption("DriIncludeSystemNames", true);    
						scriptingOptionsDrop = new ScriptingOptionsWrapper(scriptingOptions);
						scriptingOptionsDrop.SetOption("ScriptDrops", true);
						scriptingOptionsDrop.SetOption("IncludeIfNotExists", true);
						scriptingOptionsDrop.SetOption("DriIncludeSystemNames", true);
					}
					else
					{
						scriptingOptionsDrop = null;
					}

					vj.ScriptBuilder create;

					if (String.IsNullOrEmpty(objectList))
					{
						create = CreateDependencyCollection(doo.Target, db, scriptingOptions, scriptingOptionsDrop);
					}else
					{
						create = CreateDependencyCollectionFromObjectList(objectList, db, scriptingOptions, scriptingOptionsDrop);
					}

					// The builder is passed on as its lines of script.
					return new wd.ScriptResult(destObj, (IEnumerable<string>)create, App.Sql.CommandDelimiterSetting.GoBatchSeparator);
				}
			}
			catch (Exception ex)
			{
				// The session is closed only on failure. The connection itself is disposed by the
				// using block either way.
				if (dependsOnSmoSession != null)
				{
					dependsOnSmoSession.Close();
				}
				return new wd.ScriptResult(destObj, database, ex);
			}
		}

		public static wd.ScriptResult GenerateScriptWithSettings(Providers4.ProviderInfo doo, Deployment.Session.DeploymentContext destObj, SqlConnectionStringBuilder connStrBuilder, string database, Status.StatusCode dependencyProvider)
		{
			SqlCeScripting2.SqlCeScriptHelper sharedService;
			try
			{
				sharedService = new SqlCeScripting2.SqlCeScriptHelper(connStrBuilder.ConnectionString, dependencyProvider);

				App.SqlCeScripting.ScriptingOptionsHolder scriptFilter = new App.SqlCeScripting.ScriptingOptionsHolder();
				App.SqlCeScripting.ScriptingOptionsHolder scriptFilterDependency = new App.SqlCeScripting.ScriptingOptionsHolder();

				string objectList = doo.Target.GetSettingValue<string>("objectList", String.Empty);

				// Create option tree for main scripter
				scriptFilter.SetOption("ScriptSchema", true);    
				scriptFilter.SetOption("ScriptData", true);   
				scriptFilter.SetOption("DriAll", true);
				scriptFilter.SetOption("Indexes", true);
				scriptFilter.SetOption("SchemaQualifyForeignKeysReferences", true);

				if (String.IsNullOrEmpty(objectList))
				{
					scriptFilter.SetOption("WithDependencies", true);
				}

				scriptFilter.SetOptions(doo.Target, tv.ScriptingOptionSets.SqlCeScriptOptions);
				bool scriptDropsFirst = doo.Target.GetSettingValue<bool>("scriptDropsFirst", false);
				bool scriptDrops = doo.Target.GetSettingValue<bool>("scriptDrops", false);

				// Make sure scriptDrops and scriptDropsFirst are mutually exclusive
				if (scriptDropsFirst && scriptDrops)
				{
					throw new Microsoft.Web.Deployment.DeploymentException(Deployment.Resources.StringResources.ProviderSettingsNotCompatible,
										"scriptDrops",
										"scriptDropsFirst",
										"dbFullSql");
				}

				// Create option tree for drop scripter
				if (scriptDropsFirst)
				{
					// Unlike the SMO path, the drop filter is a separate holder with only these
					// two options, not a copy of the main filter, and user settings are not
					// applied to it.
					scriptFilterDependency.SetOption("ScriptDrops", true);
					scriptFilterDependency.SetOption("IncludeIfNotExists", true);
				}
				else
				{
					scriptFilterDependency = null;
				}

				vj.ScriptBuilder create = new vj.ScriptBuilder();

				if (scriptFilterDependency != null)
				{
					// Drops, when requested, are added before the create script so they come
					// first.
					create.AddLines(sharedService.GenerateScript(scriptFilterDependency));
				}
				create.AddLines(sharedService.GenerateScript(scriptFilter));

				return new wd.ScriptResult(destObj, (IEnumerable<string>)create, App.Sql.CommandDelimiterSetting.GoBatchSeparator);
			}
			catch (Exception ex)
			{
				return new wd.ScriptResult(destObj, database, ex);
			}
		}
		private static vj.ScriptBuilder CreateDependencyCollectionFromObjectList(string objectList, Deployment.Smo.SmoObjectWrapper db, ScriptingOptionsWrapper scriptingOptions, ScriptingOptionsWrapper scriptingOptionsDrop)
		{
			// Parses the object list into names and scripts just those objects with the main and
			// optional drop options.
			IEnumerable<string> objs = aam.ObjectNameParser.Parse(objectList);
			return db.BuildScript(objs, scriptingOptions, scriptingOptionsDrop);
		}
		private static vj.ScriptBuilder CreateDependencyCollection(SettingsCollections.SettingsCollection doOptions, Deployment.Smo.SmoObjectWrapper db, ScriptingOptionsWrapper scriptingOptions, ScriptingOptionsWrapper scriptingOptionsDrop)
		{
			vj.ScriptBuilder cr = new vj.ScriptBuilder();
			v.ScriptPlanner builder = new v.ScriptPlanner();
			builder.SetDatabase(db);
			bool isSqlAzure = IsSqlAzureWithSmo(doOptions);
			builder.SetScriptDatabase(false);
			// copyAllObjects defaults to true when the setting is absent.
			bool copyAll = doOptions.GetSettingValue<bool>("copyAllObjects", true);
			builder.SelectObjects(copyAll, isSqlAzure);
			builder.SetOptions(doOptions, tv.ScriptingOptionSets.SmoScriptingOptions);

			// Generate Drops if needed
			if (scriptingOptionsDrop != null)
			{
				((ef.ScriptCollection<string>)cr).Add(builder.Script(scriptingOptionsDrop));
			}

			((ef.ScriptCollection<string>)cr).Add(builder.Script(scriptingOptions));

			return cr;
		}

#region Sql Azure v3 support

		private static bool IsSqlAzureWithSmo(SettingsCollections.SettingsCollection provider)
		{
			// True only on an Azure website whose targetDatabaseEngineType equals
			// SQLAzureDatabase, ignoring case. A missing value gives false.
			if (dc.AzureDetector.IsAzureWebSite())
			{
				object platformType = provider["targetDatabaseEngineType"].Value;
				if (platformType != null && platformType.ToString().Equals("SQLAzureDatabase", StringComparison.OrdinalIgnoreCase))
				{
					return true;
				}
			}
			return false;
		}
#endregion
	}
}
