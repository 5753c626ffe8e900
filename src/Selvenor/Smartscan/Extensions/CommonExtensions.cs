/*
 * Adds an ObservableCollection helper that replaces the whole contents one item at a time.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Selvenor.Smartscan.Extensions
{
    public static class CommonExtensions
    {
        public static void ReplaceWithRemoveLoop<T>(this ObservableCollection<T> source, IEnumerable<T> newItems)
        {
            // Items are removed from index 0 until none remain, so observers see one Remove per
            // old item and one Add per new item.
            if (source == null) throw new ArgumentNullException(nameof(source));
            while(source.Any()) source.RemoveAt(0);
            // If newItems is null, the exception comes only after source has already been emptied.
            foreach (var newItem in newItems) source.Add(newItem);
        }
    }
}
