/*
 * Collects DeploymentStreamWriter items in the order they are added.
 */
using System.Collections.Generic;
using Sync2;


namespace Items
{
    internal class ItemCollection
    {
        private List<DeploymentStreamWriter> items = new List<DeploymentStreamWriter>();

        public void AddItem(DeploymentStreamWriter item)
        {
            this.items.Add(item);
        }

        public void AddItems(IEnumerable<DeploymentStreamWriter> newItems)
        {
            this.items.AddRange(newItems);
        }

        /// <summary>
        /// Returns an array snapshot, so items added after the call do not show up in what the
        /// caller enumerates.
        /// </summary>
        public IEnumerable<DeploymentStreamWriter> GetCopy()
        {
            return this.items.ToArray();
        }
    }
}
