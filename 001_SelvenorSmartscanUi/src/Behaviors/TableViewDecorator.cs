using System.Collections.Generic;
using Xamarin.Forms;

namespace Selvenor.Smartscan.Ui.Behaviors
{
    /// <summary>
    /// Hides sections or cells by removing them from the table and remembers each one's position so
    /// it can be put back.
    /// </summary>
    class TableViewDecorator
    {
        readonly  TableView tableDecorated;
        readonly Dictionary<TableSection, int> hiddenSections = new Dictionary<TableSection, int>();
        readonly Dictionary<Cell, System.Tuple<TableSection, int>> hiddenCells = new Dictionary<Cell, System.Tuple<TableSection, int>>();

        public TableViewDecorator(TableView table)
        {
            tableDecorated = table;
        }
        public void HideSection(TableSection section)
        {
            var index = GetIndex(section);
            // A section already hidden is no longer in Root, so it gets -1 and is never added to
            // the dictionary twice.
            if (index <= -1) return;

            // The index stored is the position at the moment of hiding.
            hiddenSections.Add(section, index);
            tableDecorated.Root.RemoveAt(index);
        }
        public void ShowSection(TableSection section)
        {
            // Showing a section that was never hidden does nothing.
            if (!hiddenSections.ContainsKey(section)) return;

            tableDecorated.Root.Insert(hiddenSections[section], section);
            hiddenSections.Remove(section);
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
            if (index <= -1) return;

            hiddenCells.Add(cell, new System.Tuple<TableSection, int>(section, index));
            section.RemoveAt(index);
        }

        public void ShowCell(TableSection section, Cell cell)
        {
            if (!hiddenCells.ContainsKey(cell)) return;

            // The cell goes into the section passed here, at the position it had when hidden.
            section.Insert(hiddenCells[cell].Item2, cell);
            hiddenCells.Remove(cell);
        }

        public TableRoot GetRoot()
        {
            return tableDecorated.Root;
        }
    }
}
