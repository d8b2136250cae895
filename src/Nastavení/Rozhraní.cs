/*
 * Holds interface options; the constructor picks a language and turns every flag on.
 */
using System.Globalization;
using Projekt.Třídy;

namespace Projekt.Nastavení {
    public class Rozhraní {
        private Třídy.Jazyk jazyk;

        public Třídy.Jazyk Jazyk {
            get { return jazyk; }
            set { jazyk = value; }
        }

        public bool PauzaPřiDeaktivaci { get; set; }
        public bool DotazPředUkončením { get; set; }
        public bool KontrolovatAktualizace { get; set; }
        public bool ZobrazovatVarování { get; set; }

        public Rozhraní() {
            string kódJazyka = CultureInfo.InstalledUICulture.TwoLetterISOLanguageName;

            // Tries the installed UI culture's two-letter code first and English second; whichever
            // one loads has any incomplete texts filled in from English.
            if (Třídy.Jazyk.ZkusitNačíst(kódJazyka, out jazyk) || Třídy.Jazyk.ZkusitNačíst("en", out jazyk)) {
                if (jazyk.StavTextů == StavTextů.Neúplné) {
                    jazyk.DoplnitTexty("en");
                }
            }

            this.PauzaPřiDeaktivaci = true;
            this.DotazPředUkončením = true;
            this.KontrolovatAktualizace = true;

            // Not stored in the file; the settings window clears it once the language warning has
            // been shown.
            this.ZobrazovatVarování = true;
        }
    }
}
