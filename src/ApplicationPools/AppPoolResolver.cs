/*
 * Resolves, creates and deletes an IIS application through metabase keys, all reached through a
 * MetaKeyProvider that is built on first use for the handler's ApplicationPath. The pool lookup
 * reads the application's own key first. It then walks up the parent keys and takes the AppPoolId
 * of the first ancestor that exists. CreateApplication adds the key, writes four properties and
 * saves. DeleteApplication removes the key only when it carries pool or isolation settings. A path
 * that cannot be resolved produces a DeploymentException naming the site and application parsed
 * from that path.
 */
namespace ApplicationPools
{
	using System;
	using System.Linq;
	using App.Attributes;
	using App.IisVersions;
	using Deployment.Resources;
	using Deployment.Session;
	using Permissions2;
	using SettingsCollections;

	internal class AppPoolResolver : ct.RuleApplicationHandler
	{
		/// <summary>
		/// Both fields are filled lazily by the IISApp and AppPath properties and then reused for
		/// the handler's lifetime.
		/// </summary>
		private uj.MetaKeyProvider _iisApp;
		private string _appPath;

		public AppPoolResolver(SettingsCollection settings, string relativePath, DeploymentContext context)
			: base(settings, relativePath, context)
		{
		}

		protected override string GetClosestApplicationPoolName(out bool isNetVersionEmptyOrNotDefault)
		{
			string modifiedRelativePath = this.IISApp.KeyPath;
			isNetVersionEmptyOrNotDefault = false;

			// An AppPoolId on the key itself is returned immediately. AppIsolated alone only sets
			// the out flag, and the search continues.
			if (this.IISApp.Exists())
			{
				foreach (var property in this.IISApp.GetAttributes(false))
				{
					if (property.Name.Equals("AppPoolId", StringComparison.OrdinalIgnoreCase))
					{
						isNetVersionEmptyOrNotDefault = true;
						return property.Value.ToString();
					}
					else if (property.Name.Equals("AppIsolated", StringComparison.OrdinalIgnoreCase))
					{
						isNetVersionEmptyOrNotDefault = true;
					}
				}
			}

			// On IIS versions older than 6 the caller gets an empty name, and no ancestors are
			// searched.
			if (!IisVersionChecks.IsIis6OrNewer)
			{
				return string.Empty;
			}

			string[] pathComponents = iw.AppPathHelper.SplitPath(modifiedRelativePath);
			// Tests successively shorter prefixes of the path, stopping at three components. For
			// example, with five components it tries the first four, then the first three.
			for (int level = pathComponents.Length - 1; level >= 3; --level)
			{
				string pathToTest = string.Join("/", pathComponents, 0, level);
				var iisApp = new uj.MetaKeyProvider(Context, Info, pathToTest, true);
				try
				{
					if (iisApp.Exists())
					{
						foreach (var property in iisApp.GetAttributes(true))
						{
							if (property.Name.Equals("AppPoolId", StringComparison.OrdinalIgnoreCase))
							{
								return property.Value.ToString();  // This Application provides our AppPool
							}
						}
						// The walk ends at the first ancestor key that exists, even when that key
						// has no AppPoolId. Control then falls through to the not-found exception.
						break;
					}
				}
				finally
				{
					// Each temporary provider is disposed on every exit from the iteration,
					// including the return of a found pool name.
					if (iisApp != null)
					{
						((IDisposable)iisApp).Dispose();
					}
				}
			}

			throw CreateAppNotFoundException(this.ApplicationPath);
		}

		private static SyncAttribute CreateMetaProperty(uint id, string name, sk.MetadataType type, uint range, PermissionFlags userDataType, object value)
		{
			return new SyncAttribute(id, type, range, userDataType, value);
		}

		/// <summary>
		/// This method is used to create an Application in IIS
		/// </summary>
		protected override void CreateApplication()
		{
			// The key type, app root (the key's own path), isolation value and physical path are
			// written as metabase properties. The numeric ids and ranges are passed through
			// unchanged.
			SyncAttribute[] metaProperties = new SyncAttribute[]
                {
                    CreateMetaProperty(1002u, "KeyType",     sk.MetadataType.String, 1u,   PermissionFlags.None,    "IIsWebVirtualDir"),
                    CreateMetaProperty(2103u, "AppRoot",     sk.MetadataType.String, 2u,   PermissionFlags.Inherit, this.IISApp.KeyPath),
                    CreateMetaProperty(2104u, "AppIsolated", sk.MetadataType.DWord,  100u, PermissionFlags.Inherit, "2"),
                    CreateMetaProperty(3001u, "Path",        sk.MetadataType.String, 2u,   PermissionFlags.Inherit, this.AppPath),
                };

			// The key must exist before properties are written to it, and Save persists everything
			// afterwards.
			this.IISApp.Add(null, false);

			// Adding every of above 4 properties/keys into IIS
			foreach (SyncAttribute metaProperty in metaProperties)
			{
				this.IISApp.WriteProperty(metaProperty, false);
			}

			this.IISApp.Save();
		}

		/// <summary>
		/// This method is used to delete an application in IIS
		/// </summary>
		protected override void DeleteApplication()
		{
			if (this.IISApp.Exists())
			{
				// Only keys that carry AppPoolId or AppIsolated are deleted, so a plain
				// virtual-directory key is left in place.
				foreach (SyncAttribute prop in this.IISApp.GetAttributes(false))
				{
					if (prop.Name.Equals("AppPoolId", StringComparison.OrdinalIgnoreCase) ||
						prop.Name.Equals("AppIsolated", StringComparison.OrdinalIgnoreCase))
					{
						this.IISApp.Delete(false);
					}
				}
			}
		}

		protected override string GetAppPoolSettingFromApplication(string relativePath)
		{
			// Returns an empty string for any path.
			return String.Empty;
		}

		private string AppPath
		{
			get
			{
				// Both null and empty trigger the lookup, so an empty folder result is looked up
				// again on each access.
				if (string.IsNullOrEmpty(this._appPath))
				{
					this._appPath = iw.AppPathHelper.GetApplicationFolder(this.ApplicationPath, this.Context);
				}
				return this._appPath;
			}
		}

		private uj.MetaKeyProvider IISApp
		{
			get
			{
				if (this._iisApp == null)
				{
					// A path starting with "/" is used directly as a key path. Any other path is
					// treated as site-relative and resolved first, and failure to resolve throws
					// the not-found exception.
					if (this.ApplicationPath.StartsWith("/", StringComparison.OrdinalIgnoreCase))
					{
						this._iisApp = new uj.MetaKeyProvider(this.Context, this.Info, this.ApplicationPath, false);
					}
					else
					{
						string resolvedPath;
						if (uj.MetaKeyProvider.TryResolveSitePath(string.Join("/", iw.AppPathHelper.SplitPath(this.ApplicationPath)), this.Context, this.Info, out resolvedPath))
						{
							this._iisApp = new uj.MetaKeyProvider(this.Context, this.Info, resolvedPath, false);
						}
						else
						{
							throw CreateAppNotFoundException(this.ApplicationPath);
						}
					}
				}
				return this._iisApp;
			}
		}

		/// <summary>
		/// Splits at the first slash. For example, "Shop/app/sub" gives site "Shop" and application
		/// "app/sub". "Shop" alone gives site "Shop" and application "root".
		/// </summary>
		private static Microsoft.Web.Deployment.DeploymentException CreateAppNotFoundException(string path)
		{
			string siteName;
			string appPath;
			int separatorIndex = path.IndexOf("/", StringComparison.OrdinalIgnoreCase);
			if (separatorIndex >= 0)
			{
				siteName = path.Substring(0, separatorIndex);
				appPath = path.Substring(separatorIndex).TrimStart(new char[] { '/' });
			}
			else
			{
				siteName = path;
				appPath = "root";
			}
			return new Microsoft.Web.Deployment.DeploymentException(StringResources.UnknownAppPath, new object[] { appPath, siteName });
		}
	}
}
