/*
 * Reports one file's attributes to an attribute writer: size, file attributes, last write time and
 * a security descriptor. An entry built with reportNotFound reports only a file-not-found error
 * instead. The first two constructors chain to the full one with a null FileEntry.
 */
namespace FileSyncProviders
{
	using System;
	using Deployment.Resources;
	using Deployment.Session;

	internal class FileAttributeSource : p.ProviderEntry
	{
		private bool _reportNotFound;

		internal FileAttributeSource(Providers4.ProviderInfo provider, DeploymentContext context, xq.ProviderFilter filter, string relativePath)
			: this(provider, context, filter, relativePath, null, false)
		{
		}
		
		/// <summary>
		/// This is the only constructor that sets reportNotFound. The other two leave it false.
		/// </summary>
		internal FileAttributeSource(Providers4.ProviderInfo provider, DeploymentContext context, xq.ProviderFilter filter, string relativePath, bool reportNotFound, bool isAppFileType)
			: this(provider, context, filter, relativePath, null, isAppFileType)
		{
			this._reportNotFound = reportNotFound;
		}

		internal FileAttributeSource(Providers4.ProviderInfo provider, DeploymentContext context, xq.ProviderFilter filter, string relativePath, FileSystem4.FileEntry fileEntry, bool isAppFileType)
			: base(provider, context, filter, relativePath, fileEntry, isAppFileType)
		{
		}

		public override void GetAttributes(aab.AttributeWriter adder)
		{
			// The error is added to the writer rather than thrown, and no other attributes follow.
			if (_reportNotFound)
			{
				adder.AddError(new Microsoft.Web.Deployment.DeploymentException(StringResources.FileNotFound_FileName, new object[] { RelativeFilePath }));
				return;
			}

			try
			{
				adder.Add(new nb.AttributeData("size", FileEntry.FileSize));
				adder.Add(new nb.AttributeData("attributes", (Values.ValueBase)new ps.AttributeValue(FileEntry.Attributes)));

				if (IsAppFileType)
				{
					// App-file entries report a fixed timestamp with the Default kind instead of
					// the file's own write time.
					adder.Add(new nb.AttributeData("lastWriteTime", new DateTime(1980, 1, 1, 0, 0, 0), pe.AttributeKind.Default));
				}
				else
				{
					adder.Add(new nb.AttributeData("lastWriteTime", FileEntry.LastWriteTime));
				}

				// Outside a dry run a literal "D:" string is reported. In a dry run the file's
				// binary descriptor is read and reported as base64.
				if (!Context.IsDryRun)
				{
					adder.Add(new nb.AttributeData("securityDescriptor", "D:"));
				}
				else
				{
					byte[] binarySD = d.FileOperations.GetSecurityDescriptor(FullPath, Context.CopyBuffer);
					adder.Add(new nb.AttributeData("securityDescriptor", Convert.ToBase64String(binarySD)));
				}
			}
			catch (Microsoft.Web.Deployment.DeploymentException)
			{
				throw;
			}
			catch (Exception exception)
			{
				throw new Microsoft.Web.Deployment.DeploymentException(exception, StringResources.FileNotFound_FileName,
						new object[] 
						{
							FullPath
						});
			}
		}
	}
}
