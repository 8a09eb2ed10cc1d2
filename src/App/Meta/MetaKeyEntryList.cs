/*
 * Keeps metadata key entries sorted by MetaKeyEntryComparer so they can be found by binary search,
 * and finds or adds the property entries held under each key.
 */
using System;
using System.Collections.Generic;

namespace App.Meta
{
    class MetaKeyEntryList : fi.SortedItemList<aas.MetaKeyEntry>
    {
        public MetaKeyEntryList()
            : base((IComparer<aas.MetaKeyEntry>)Microsoft.Web.Deployment.MetaKeyList.MetaKeyEntryComparer.Instance)
        {
        }

        public DebugDisplay.PropertyDisplay FindOrCreateEntry(string keyPath, uint id, Modes2.ModeKind perms)
        {
            // The key is always inserted, so the property returned always belongs to a listed
            // entry; properties are then matched by id with a linear scan.
            aas.MetaKeyEntry index = FindOrInsert(keyPath, perms, true);

            foreach (DebugDisplay.PropertyDisplay existingEntry in index.Properties)
            {
                if (existingEntry.State.PropertyId == id)
                {
                    return existingEntry;
                }
            }

            DebugDisplay.PropertyDisplay entry = new DebugDisplay.PropertyDisplay(id);
            index.Properties.Add(entry);
            return entry;
        }

        public aas.MetaKeyEntry FindOrInsert(string keyPath, Modes2.ModeKind perms, bool insert)
        {
            aas.MetaKeyEntry searchEntry = new aas.MetaKeyEntry(keyPath);
            searchEntry.Mode = perms;
            int matchIndex = base.BinarySearch(searchEntry);
            if (matchIndex >= 0)
            {
                // An existing entry is returned as stored; perms is not written back to it.
                return this[matchIndex];
            }
            else
            {
                if (insert)
                {
                    base.Add(searchEntry);
                }

                // On a miss the probe itself is returned, whether or not insert added it.
                return searchEntry;
            }
        }

    }
}
