namespace Projekt.Hry
{
    /// <summary>
    /// Vlastnosti hry Sudoku: obtížnost, tvar mřížky, zdroj hry, vyplnění políček a stavy databáze
    /// </summary>
    public static class SudokuVlastnosti
    {
        /// <summary>
        /// Pořadí odpovídá položkám výběru obtížnosti v okně Nová hra
        /// </summary>
        public enum Obtížnost
        {
            Náhodná,
            VelmiLehká,
            Lehká,
            Střední,
            Těžká,
            VelmiTěžká
        }

        public enum Tvar
        {
            Pravidelný,
            Nepravidelný
        }

        public enum Zdroj
        {
            Generátor,
            Databáze
        }

        /// <summary>
        /// Předvyplněno je jiné jméno pro Vyplněno: zadaná políčka hry se značí Vyplněno
        /// </summary>
        public enum Vyplnění
        {
            Nevyplněno,
            Vyplněno,
            Předvyplněno = Vyplněno
        }

        /// <summary>
        /// Stav uložení hry do databáze
        /// </summary>
        public enum DBStavy
        {
            Ok,
            ChybaDat,
            ChybaSpojení,
            NeznámáChyba
        }
    }
}
