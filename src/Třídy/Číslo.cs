using Projekt.Hry;
using System.Collections.Generic;
using System.Linq;

namespace Projekt.Třídy
{
    /// <summary>
    /// default(Číslo) bypasses the constructor, leaving Čísla null rather than empty.
    /// </summary>
    public struct Číslo
    {

        /// <summary>
        /// Zastupuje aktuální hodnotu Sudoku pole.
        /// </summary>
        public int? Hodnota
        {
            get;
            set;
        }

        /// <summary>
        /// Zastupuje aktuální vyplnění Sudoku pole.
        /// </summary>
        public SudokuVlastnosti.Vyplnění Vyplnění
        {
            get;
            set;
        }

        /// <summary>
        /// Zastupuje kandidátní čísla v Sudoku poli.
        /// </summary>
        public List<int> Čísla
        {
            get;
            set;
        }

        /// <summary>
        /// Konstruktor pro nastavení vlastností Sudoku pole.
        /// </summary>
        /// <param name="hodnota">
        /// Hodnota.
        /// </param>
        /// <param name="vyplnění">
        /// Vyplnění.
        /// </param>
        /// <param name="čísla">
        /// Číslovky.
        /// </param>
        public Číslo(int? hodnota,
            SudokuVlastnosti.Vyplnění vyplnění = SudokuVlastnosti.Vyplnění.Vyplněno,
            IEnumerable<int> čísla = null)
            : this()
        {
            Hodnota = hodnota;
            Vyplnění = vyplnění;
            // The copy keeps later changes to the caller's collection from reaching this cell. A
            // null argument gives an empty list.
            Čísla = čísla == null ? new List<int>() : čísla.ToList();
        }

    }

}
