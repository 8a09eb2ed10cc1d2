/*
 * Holds a set of strings compared by ordinal ignore-case, so entries that differ only in letter
 * case count as one.
 */
namespace Maps
{
	using System;
	using System.Collections.Generic;
	
    class CaseInsensitiveStore
	{
		public SetCollections.SetCollection<string> Entries
		{
			get { return this.entries; }
		}
		private SetCollections.SetCollection<string> entries = new SetCollections.SetCollection<string>((IEqualityComparer<string>)StringComparer.OrdinalIgnoreCase);
	}
}
