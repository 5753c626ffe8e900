/*
 * An observable list of SelectOption<T> that can hold a placeholder entry at index 0, with
 * default(T) as its value and the given text, or a single space when no text is given. Replace
 * swaps the contents but keeps that placeholder, and Insert(item) adds an entry in ordinal text
 * order.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Selvenor.Smartscan.ViewModels
{
    public class SelectOptionsCollection<T> : ObservableCollection<SelectOption<T>>
    {
        private bool addDummy;
        private string dummyText;

        /// <summary>
        /// Skips Initialize, so no placeholder is added and a later Replace drops the first entry.
        /// </summary>
        public SelectOptionsCollection()
        {
        }

        public SelectOptionsCollection(bool addDummy, string dummyText = null)
        {
            Initialize(addDummy, dummyText);
        }

        public SelectOptionsCollection(IEnumerable<SelectOption<T>> collection, bool addDummy = false, string dummyText = null) : base(collection)
        {
            Initialize(addDummy, dummyText);
        }

        public SelectOptionsCollection(List<SelectOption<T>> list, bool addDummy = false, string dummyText = null) : base(list)
        {
            Initialize(addDummy, dummyText);
        }

        private void Initialize(bool dummy, string display)
        {
            addDummy = dummy;
            dummyText = display ?? " ";
            if (addDummy)
            {
                Insert(0, new SelectOption<T>(default(T), dummyText));
            }
        }

        public void ClearAll()
        {
            while (this.Any())
            {
                RemoveAt(0);
            }
        }

        /// <summary>
        /// Keeps index 0, drops the rest, appends newList, then removes the kept entry unless a
        /// placeholder is in use. With no placeholder, [A, B] replaced by [C] goes [A], [A, C],
        /// [C]; with one, [dummy, X] becomes [dummy, C].
        /// </summary>
        public void Replace(IEnumerable<SelectOption<T>> newList)
        {
            var hasFirstItem = Count > 0;

            while (Count > 1)
            {
                RemoveAt(Count - 1);
            }

            foreach (var item in newList)
            {
                Add(item);
            }

            if (!addDummy && hasFirstItem)
            {
                RemoveAt(0);
            }
        }

        /// <summary>
        /// Expects the list to be sorted already: the item goes before the first entry whose Text
        /// is ordinally greater or equal, so Banana inserted into Apple, Cherry lands at index 1.
        /// </summary>
        public void Insert(SelectOption<T> item)
        {
            int idx = 0;

            for (; idx < Count; idx++)
            {
                if (string.Compare(this[idx].Text, item.Text, System.StringComparison.Ordinal) >= 0)
                    break;
            }

            if (idx < Count)
            {
                Insert(idx, item);
            }
            else
            {
                Add(item);
            }
        }
    }
}
