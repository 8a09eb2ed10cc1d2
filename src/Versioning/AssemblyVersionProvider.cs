/*
 * Exposes an assembly's version as an ordered node, building a new VersionComparable over that
 * version on each read.
 */
using System.Reflection;
using Contexts;
using hl;
using Ordering;

namespace Versioning
{
	internal class AssemblyVersionProvider : IContextHolder
	{
		private AssemblyName _assemblyName;

		public IOrdered Node
		{
			get
			{
				return new VersionComparable(_assemblyName.Version);
			}
		}

		public AssemblyVersionProvider(AssemblyName assemblyName)
		{
			_assemblyName = assemblyName;
		}
	}
}
