/*
 * Holds print options with defaults that match the fallbacks Načti uses for missing or invalid
 * values: one copy, 96 for each margin, an empty printer name and solutions left out.
 */
namespace Projekt.Nastavení {
    public class Tisk {
        public string Tiskárna { get; set; }
        public short Kopií { get; set; }
        public byte Rozložení { get; set; }
        public byte Barvy { get; set; }
        public short OkrajeVlevo { get; set; }
        public short OkrajeNahoře { get; set; }
        public short OkrajeVpravo { get; set; }
        public short OkrajeDole { get; set; }
        public byte HraKTisku { get; set; }
        public bool ZahrnoutŘešení { get; set; }

        public Tisk() {
            this.Tiskárna = string.Empty;
            // Kopií must stay between 1 and 999 to survive a reload.
            this.Kopií = 1;
            this.Rozložení = 0;
            this.Barvy = 0;
            this.OkrajeVlevo = 96;
            this.OkrajeNahoře = 96;
            this.OkrajeVpravo = 96;
            this.OkrajeDole = 96;
            this.HraKTisku = 0;
            this.ZahrnoutŘešení = false;
        }
    }
}
