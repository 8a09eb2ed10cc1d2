using System;
using System.Collections.Generic;
using acp;
using Access;
using an;
using App.Databases;
using App.SqlScripts;
using ChildItems;
using Deployment.Resources;
using Deployment.Session;
using nb;
using pe;
using Providers4;
using Providers5;
using SqlDatabases;

namespace Deploy.DatabaseProviders
{
	internal abstract class DatabaseProviderBase : ProviderBase, Microsoft.Web.Deployment.IDBProvider
	{
		/// <summary>Argument name in argument table for the path.</summary>
		internal const string PathKey = "path";

		/// <summary>Provider platform name for full SQL databases.</summary>
		internal const string FullSqlProviderName = "dbFullSql";

		/// <summary>Argument name in argument table for the script.</summary>
		internal const string ScriptKey = "script";

		/// <summary>Path the provider was created with.</summary>
		private string phyPath;

		/// <summary>Gets the name of the key attribute.</summary>
		protected abstract string KeyPath
		{
			get;
		}

		/// <summary>Gets the script providers that are the children of this provider.</summary>
		/// <returns>The child script providers.</returns>
		protected abstract IEnumerable<SqlScriptProviderBase> GetActualChildObjects();

		#region Helper Methods

		/// <summary>
		/// <para>Checks whether the given name refers to a compact database file</para>
		/// </summary>
		/// <param name="name">The provider name</param>
		/// <param name="providerInfo">The provider information</param>
		/// <returns>True if the target says so or the name is a compact database file, otherwise False</returns>
		private static bool IsSqlCeDatabase(string name, ProviderInfo providerInfo)
		{
			// The setting's name is empty, which no provider declares: read it only when present.
			bool queryResult = providerInfo.Target.HasSetting(string.Empty) && providerInfo.Target.GetSettingValue<bool>(string.Empty, false);
			if (!queryResult)
			{
				queryResult = SqlDatabaseProvider.IsSqlCeFile(name);
			}

			return queryResult;
		}

		#endregion

		#region Factory Method

		/// <summary>
		/// <para>Produces the database provider that fits the given provider information</para>
		/// </summary>
		/// <param name="providerInfo">The provider information</param>
		/// <param name="context">The deployment context</param>
		/// <returns>A generated provider instance</returns>
		public static DatabaseProviderBase CreateProvider(ProviderInfo providerInfo, DeploymentContext context)
		{
			if (!context.HasPackage && String.IsNullOrEmpty(providerInfo.Name))
			{
				return new EmptyValueProvider(providerInfo, context);
			}
			else if (PathUtilities.PathHelper.IsFullyQualified(providerInfo.Name) || Paths2.PathHelper.IsFtpPath(providerInfo.Name))
			{
				return new ChildWebConfigProvider(providerInfo, context);
			}
			else if (IsSqlCeDatabase(providerInfo.Name, providerInfo))
			{
				return new DatabaseProvider(providerInfo, context);
			}
			else
			{
				return new FallbackProvider(providerInfo, context);
			}
		}

		#endregion

		#region Constructor

		/// <summary>
		/// <para>Initializes the provider with the given provider information and deployment context</para>
		/// </summary>
		/// <param name="providerInfo">The provider information</param>
		/// <param name="context">The deployment context</param>
		protected DatabaseProviderBase(ProviderInfo providerInfo, DeploymentContext context)
			: base(providerInfo, context)
		{
			phyPath = providerInfo.Name;
		}

		#endregion

		#region DeploymentObject Methods and Properties

		/// <summary>Gets the provider name for the object.</summary>
		/// <value>The provider name.</value>
		public override string ProviderName
		{
			get { return FullSqlProviderName; }
		}

		/// <summary>Gets the type of the provider.</summary>
		/// <value>The provider type.</value>
		public override AccessFlags EntryFlags
		{
			get { return AccessFlags.FullSql; }
		}

		/// <summary>Gets the script providers that are the children of this provider.</summary>
		public override IEnumerable<ProviderBase> GetChildProviders()
		{
			return GetActualChildObjects();
		}

		/// <summary>
		/// <para>Releases all resources used by the provider</para>
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}

		/// <summary>
		/// <para>Creates the attribute data from this provider with the key attribute name</para>
		/// </summary>
		/// <returns>The created attribute data</returns>
		public override AttributeData CreateKeyAttributeData()
		{
			return new AttributeData(PathKey, KeyPath, AttributeKind.String);
		}

		/// <summary>Gets the add message.</summary>
		/// <param name="param1">The param1.</param>
		/// <returns>The string for add message.</returns>
		public override string GetAddMessage(string param1)
		{
			param1 = param1 ?? string.Empty;
			return StringFormatter.Format(StringResources.AddingDatabaseMessage, new object[] { param1 });
		}

		/// <summary>Gets the add child message.</summary>
		/// <param name="param1">The param1.</param>
		/// <param name="param2">The param2.</param>
		/// <returns>The string for add message.</returns>
		public override string GetAddChildMessage(string param1, string param2)
		{
			return GetAddMessage(param2);
		}

		/// <summary>Gets the update message.</summary>
		/// <param name="param1">The param1.</param>
		/// <returns>The message for update.</returns>
		public override string GetUpdateMessage(string param1)
		{
			return GetAddMessage(param1);
		}

		#endregion

		#region Public Methods and Properties

		/// <summary>
		/// <para>Returns <see cref="phyPath"/></para>
		/// </summary>
		protected string SourcePath
		{
			get { return phyPath; }
		}

		#endregion
	}
}
