/*
 * Hides and restores sections of a TableView's root and cells of a given section. Each removed
 * item is kept in one of two dictionaries, together with the position it would hold if nothing
 * were hidden. Hiding converts the current index into that full position, and showing converts it
 * back by subtracting the hidden items that sit before it. A cell is reinserted into the section
 * passed to ShowCell, so that must be the section it was hidden from.
 */
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace Selvenor.Smartscan.Ui.Behaviors
{
    /// <summary>
    /// Hides sections or cells by removing them from the table and remembers each one's position so
    /// it can be put back. The position counts the hidden ones too, so they come back in their order
    /// whatever is hidden or shown in between.
    /// </summary>
    class TableViewDecorator
    {
        readonly  TableView tableDecorated;
        /// <summary>
        /// Hidden sections mapped to their full position in the root, counting other hidden
        /// sections.
        /// </summary>
        readonly Dictionary<TableSection, int> hiddenSections = new Dictionary<TableSection, int>();
        /// <summary>
        /// Hidden cells mapped to their section and their full position within it; positions are
        /// only compared among cells of the same section.
        /// </summary>
        readonly Dictionary<Cell, System.Tuple<TableSection, int>> hiddenCells = new Dictionary<Cell, System.Tuple<TableSection, int>>();

        public TableViewDecorator(TableView table)
        {
            tableDecorated = table;
        }
        public void HideSection(TableSection section)
        {
            var index = GetIndex(section);
            // A section that is not in the root, including one already hidden, is ignored.
            if (index <= -1) return;

            tableDecorated.Root.RemoveAt(index);
            // Ascending order matters because index grows as it passes earlier hidden slots: with
            // {1,3} hidden and the section at current index 2, 1<=2 gives 3, then 3<=3 gives 4,
            // its slot among five.
            foreach (var hidden in hiddenSections.Values.OrderBy(i => i)) if (hidden <= index) index++;
            hiddenSections.Add(section, index);
        }
        public void ShowSection(TableSection section)
        {
            if (!hiddenSections.ContainsKey(section)) return;

            var index = hiddenSections[section];
            hiddenSections.Remove(section);
            // Continuing that example, showing the position-4 section with {1,3} still hidden
            // inserts it at 4-2=2, after the two visible sections before it.
            tableDecorated.Root.Insert(index - hiddenSections.Values.Count(i => i < index), section);
        }
        int GetIndex(TableSection section)
        {
            var index = -1;
            for (var i = 0; i < tableDecorated.Root.Count; i++)
            {
                if (tableDecorated.Root[i] != section) continue;
                index = i;
                break;
            }

            return index;
        }
        int GetIndex(TableSection section, Cell cell)
        {
            var index = -1;
            for (int i = 0; i < section.Count; i++)
            {
                if (section[i] != cell) continue;
                index = i;
                break;
            }

            return index;
        }

        public void HideCell(TableSection section, Cell cell)
        {
            var index = GetIndex(section, cell);
            // A cell not present in the section, including one already hidden, is ignored.
            if (index <= -1) return;

            section.RemoveAt(index);
            // Same translation as HideSection, but only hidden cells of this section take part.
            foreach (var hidden in hiddenCells.Values.Where(h => h.Item1 == section).Select(h => h.Item2).OrderBy(i => i)) if (hidden <= index) index++;
            hiddenCells.Add(cell, new System.Tuple<TableSection, int>(section, index));
        }

        public void ShowCell(TableSection section, Cell cell)
        {
            if (!hiddenCells.ContainsKey(cell)) return;

            var index = hiddenCells[cell].Item2;
            hiddenCells.Remove(cell);
            // Subtracts only this section's hidden cells that come earlier, giving the current
            // index to insert at.
            section.Insert(index - hiddenCells.Values.Count(h => h.Item1 == section && h.Item2 < index), cell);
        }

        public TableRoot GetRoot()
        {
            return tableDecorated.Root;
        }
    }
}
