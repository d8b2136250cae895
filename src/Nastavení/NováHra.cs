/*
 * Holds the options for starting a new game with their defaults, which Načti also uses as
 * fallbacks.
 */
namespace Projekt.Nastavení {
    public class NováHra {
        public byte Obtížnost { get; set; }
        public byte Velikost { get; set; }
        public byte Tvar { get; set; }
        public bool Diagonálně { get; set; }
        public byte Zdroj { get; set; }

        /// <summary>
        /// Not written by Ulož; Načti sets it from Zdroj.
        /// </summary>
        public bool ZobrazovatVarování { get; set; }

        public NováHra() {
            this.Obtížnost = 0;
            this.Velikost = 5;
            this.Tvar = 0;
            this.Diagonálně = false;
            this.Zdroj = 0;

            this.ZobrazovatVarování = true;
        }
    }
}
