/*
 * Holds the seven brushes of the board's color scheme, preset to the default scheme in the
 * constructor.
 */
using System.Windows.Media;

namespace Projekt.Nastavení {
    public class Barvy {
        public SolidColorBrush Ohraničení { get; set; }
        public SolidColorBrush Buňka { get; set; }
        public SolidColorBrush Výběr { get; set; }
        public SolidColorBrush Předvyplněno { get; set; }
        public SolidColorBrush Nezkontrolováno { get; set; }
        public SolidColorBrush Dobře { get; set; }
        public SolidColorBrush Špatně { get; set; }

        /// <summary>
        /// A fresh instance is the reference for the default scheme: the settings window compares
        /// swatches against one and resets to one, and Načti keeps these values for any color it
        /// cannot parse.
        /// </summary>
        public Barvy() {
            this.Ohraničení = new SolidColorBrush(Colors.Black);
            this.Buňka = new SolidColorBrush(Colors.White);
            this.Výběr = new SolidColorBrush(Color.FromRgb(255, 255, 150));
            this.Předvyplněno = new SolidColorBrush(Colors.Black);
            this.Nezkontrolováno = new SolidColorBrush(Color.FromRgb(0, 0, 230));
            this.Dobře = new SolidColorBrush(Color.FromRgb(0, 180, 0));
            this.Špatně = new SolidColorBrush(Color.FromRgb(255, 51, 51));
        }
    }
}
