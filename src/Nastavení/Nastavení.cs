/*
 * Stores the application's settings, grouped into new-game, print, interface and color objects, in
 * an INI file in the data folder through the Windows profile-string API. Ulož writes the stored
 * values as text under their sections, and the static Načti starts from constructor defaults and
 * overwrites each value it can read and validate. Zapiš and Přečti wrap the two native calls, and
 * both build the path from HlavníOkno.SložkaSDaty plus JménoSouboru, so that folder path must end
 * with a separator. Ulož's text forms are what Načti parses back: bools as True or False, brushes
 * as color strings.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace Projekt.Nastavení {
    public class Nastavení {
        /// <summary>
        /// File name only; it is joined directly to the data folder path on each read and write.
        /// </summary>
        public static string JménoSouboru {
            get { return "nastaveni.ini"; }
        }

        public NováHra NováHra { get; set; }
        public Tisk Tisk { get; set; }
        public Rozhraní Rozhraní { get; set; }
        public Barvy Barvy { get; set; }

        /// <summary>
        /// Each group starts with its own defaults, so a new instance is a complete default
        /// configuration.
        /// </summary>
        public Nastavení() {
            this.NováHra = new NováHra();
            this.Tisk = new Tisk();
            this.Rozhraní = new Rozhraní();
            this.Barvy = new Barvy();
        }

        /// <summary>
        /// Provede uložení nastavení do souboru.
        /// </summary>
        public void Ulož() {
            string sekce;

            sekce = "NováHra";

            Zapiš(sekce, "Obtížnost", NováHra.Obtížnost.ToString());
            Zapiš(sekce, "Velikost", NováHra.Velikost.ToString());
            Zapiš(sekce, "Tvar", NováHra.Tvar.ToString());
            Zapiš(sekce, "Diagonálně", NováHra.Diagonálně.ToString());
            Zapiš(sekce, "Zdroj", NováHra.Zdroj.ToString());

            sekce = "Tisk";

            Zapiš(sekce, "Tiskárna", Tisk.Tiskárna);
            Zapiš(sekce, "Kopií", Tisk.Kopií.ToString());
            Zapiš(sekce, "Rozložení", Tisk.Rozložení.ToString());
            Zapiš(sekce, "Barvy", Tisk.Barvy.ToString());
            Zapiš(sekce, "OkrajeVlevo", Tisk.OkrajeVlevo.ToString());
            Zapiš(sekce, "OkrajeNahoře", Tisk.OkrajeNahoře.ToString());
            Zapiš(sekce, "OkrajeVpravo", Tisk.OkrajeVpravo.ToString());
            Zapiš(sekce, "OkrajeDole", Tisk.OkrajeDole.ToString());
            Zapiš(sekce, "HraKTisku", Tisk.HraKTisku.ToString());
            Zapiš(sekce, "ZahrnoutŘešení", Tisk.ZahrnoutŘešení.ToString());

            sekce = "Rozhraní";

            // Only the language code is stored; Načti turns it back into a language with
            // Jazyk.ZkusitNačíst.
            Zapiš(sekce, "Jazyk", Rozhraní.Jazyk.Kód);
            Zapiš(sekce, "PauzaPřiDeaktivaci", Rozhraní.PauzaPřiDeaktivaci.ToString());
            Zapiš(sekce, "DotazPředUkončením", Rozhraní.DotazPředUkončením.ToString());
            Zapiš(sekce, "KontrolovatAktualizace", Rozhraní.KontrolovatAktualizace.ToString());

            sekce = "Barvy";

            // A brush's ToString gives its color string, which ColorConverter in Načti parses
            // back.
            Zapiš(sekce, "Buňka", Barvy.Buňka.ToString());
            Zapiš(sekce, "Ohraničení", Barvy.Ohraničení.ToString());
            Zapiš(sekce, "Výběr", Barvy.Výběr.ToString());
            Zapiš(sekce, "Předvyplněno", Barvy.Předvyplněno.ToString());
            Zapiš(sekce, "Nezkontrolováno", Barvy.Nezkontrolováno.ToString());
            Zapiš(sekce, "Dobře", Barvy.Dobře.ToString());
            Zapiš(sekce, "Špatně", Barvy.Špatně.ToString());
        }

        /// <summary>
        /// Načte nastavení ze souboru.
        /// </summary>
        public static Nastavení Načti() {
            byte hodnotaByte;
            short hodnotaShort;
            string sekce;
            Nastavení nastavení = new Nastavení();

            // Without a settings file nothing is read and all defaults stand.
            if (!File.Exists(Okna.HlavníOkno.SložkaSDaty + JménoSouboru)) {
                return nastavení;
            }

            sekce = "NováHra";

            // Each number falls back to its constructor default when the key is missing,
            // unparsable or out of range; for example Velikost 13 fails the limit of 12 and
            // becomes 5, and -1 fails byte parsing.
            nastavení.NováHra.Obtížnost = (byte)(byte.TryParse(Přečti(sekce, "Obtížnost"), out hodnotaByte) && hodnotaByte<=6 ? hodnotaByte : 0);
            nastavení.NováHra.Velikost = (byte)(byte.TryParse(Přečti(sekce, "Velikost"), out hodnotaByte) && hodnotaByte <= 12 ? hodnotaByte : 5);
            nastavení.NováHra.Tvar = (byte)(byte.TryParse(Přečti(sekce, "Tvar"), out hodnotaByte) && hodnotaByte <= 1 ? hodnotaByte : 0);
            // Only the exact text True turns this on; anything else, a missing key included,
            // leaves it off.
            nastavení.NováHra.Diagonálně = (Přečti(sekce, "Diagonálně") == "True");
            nastavení.NováHra.Zdroj = (byte)(byte.TryParse(Přečti(sekce, "Zdroj"), out hodnotaByte) && hodnotaByte <= 1 ? hodnotaByte : 0);
            // Not stored in the file; it is derived from the source, so the warning flag is on
            // only when Zdroj is 0.
            nastavení.NováHra.ZobrazovatVarování = nastavení.NováHra.Zdroj == 0;

            sekce = "Tisk";

            nastavení.Tisk.Tiskárna = Přečti(sekce, "Tiskárna");
            // Copies must lie between 1 and 999, otherwise the value is 1.
            nastavení.Tisk.Kopií = (short)(short.TryParse(Přečti(sekce, "Kopií"), out hodnotaShort) && hodnotaShort >= 1 && hodnotaShort <= 999 ? hodnotaShort : 1);
            nastavení.Tisk.Rozložení = (byte)(byte.TryParse(Přečti(sekce, "Rozložení"), out hodnotaByte) && hodnotaByte <= 1 ? hodnotaByte : 0);
            nastavení.Tisk.Barvy = (byte)(byte.TryParse(Přečti(sekce, "Barvy"), out hodnotaByte) && hodnotaByte <= 1 ? hodnotaByte : 0);
            // A margin above 999 or an unreadable one gives 96.
            nastavení.Tisk.OkrajeVlevo = (short)(short.TryParse(Přečti(sekce, "OkrajeVlevo"), out hodnotaShort) && hodnotaShort <= 999 ? hodnotaShort : 96);
            nastavení.Tisk.OkrajeNahoře = (short)(short.TryParse(Přečti(sekce, "OkrajeNahoře"), out hodnotaShort) && hodnotaShort <= 999 ? hodnotaShort : 96);
            nastavení.Tisk.OkrajeVpravo = (short)(short.TryParse(Přečti(sekce, "OkrajeVpravo"), out hodnotaShort) && hodnotaShort <= 999 ? hodnotaShort : 96);
            nastavení.Tisk.OkrajeDole = (short)(short.TryParse(Přečti(sekce, "OkrajeDole"), out hodnotaShort) && hodnotaShort <= 999 ? hodnotaShort : 96);
            nastavení.Tisk.HraKTisku = (byte)(byte.TryParse(Přečti(sekce, "HraKTisku"), out hodnotaByte) && hodnotaByte <= 2 ? hodnotaByte : 0);
            nastavení.Tisk.ZahrnoutŘešení = (Přečti(sekce, "ZahrnoutŘešení") == "True");

            sekce = "Rozhraní";

            Třídy.Jazyk jazyk;

            // If the stored code does not load, the language chosen by the Rozhraní constructor
            // stays; a loaded language with incomplete texts is filled in from English.
            if ((Třídy.Jazyk.ZkusitNačíst(Přečti(sekce, "Jazyk"), out jazyk))) {
                nastavení.Rozhraní.Jazyk = jazyk;

                if (nastavení.Rozhraní.Jazyk.StavTextů == Třídy.StavTextů.Neúplné) {
                    nastavení.Rozhraní.Jazyk.DoplnitTexty("en");
                }
            }

            // These flags are on unless the text is exactly False, so a missing key keeps them on,
            // the opposite of the True checks above.
            nastavení.Rozhraní.PauzaPřiDeaktivaci = (Přečti(sekce, "PauzaPřiDeaktivaci") != "False");
            nastavení.Rozhraní.DotazPředUkončením = (Přečti(sekce, "DotazPředUkončením") != "False");
            nastavení.Rozhraní.KontrolovatAktualizace = (Přečti(sekce, "KontrolovatAktualizace") != "False");

            sekce = "Barvy";

            // Each color has its own try block, so a missing or malformed value throws only for
            // that color; the catch leaves its default brush, and the rest still load.
            try {
                nastavení.Barvy.Buňka = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(Přečti(sekce, "Buňka")));
            }
            catch (Exception) {
            }

            try {
                nastavení.Barvy.Ohraničení = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(Přečti(sekce, "Ohraničení")));
            }
            catch (Exception) {
            }

            try {
                nastavení.Barvy.Výběr = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(Přečti(sekce, "Výběr")));
            }
            catch (Exception) {
            }

            try {
                nastavení.Barvy.Předvyplněno = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(Přečti(sekce, "Předvyplněno")));
            }
            catch (Exception) {
            }

            try {
                nastavení.Barvy.Nezkontrolováno = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(Přečti(sekce, "Nezkontrolováno")));
            }
            catch (Exception) {
            }

            try {
                nastavení.Barvy.Dobře = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(Přečti(sekce, "Dobře")));
            }
            catch (Exception) {
            }

            try {
                nastavení.Barvy.Špatně = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(Přečti(sekce, "Špatně")));
            }
            catch (Exception) {
            }

            return nastavení;
        }

        /// <summary>
        /// Funkce která zapíše hodnotu pod klíčem do daného souboru.
        /// </summary>
        private void Zapiš(string sekce, string klíč, string hodnota) {
            // Writes into the INI file under the section and key; the native return value is
            // ignored.
            WritePrivateProfileString(sekce, klíč, hodnota, Okna.HlavníOkno.SložkaSDaty + JménoSouboru);
        }

        /// <summary>
        /// Funkce která vrátí hodnotu načtenou ze souboru na daném klíči.
        /// </summary> 
        private static string Přečti(string sekce, string klíč) {
            // The 255 spaces form the buffer passed as lpReturnString with nSize 255, and an empty
            // default is given for a missing key.
            string hodnota = new string(' ', 255);
            GetPrivateProfileString(sekce, klíč, "", hodnota, 255, Okna.HlavníOkno.SložkaSDaty + JménoSouboru);
            // Trims padding nulls and spaces from both ends, which also drops any leading or
            // trailing spaces of the stored value.
            return hodnota.Trim(new char[] { '\0', ' ' });
        }

        /// <summary>
        /// ExactSpelling with the W entry point binds the Unicode version directly, matching
        /// CharSet.Unicode so accented section and key names pass intact.
        /// </summary>
        [DllImport("KERNEL32.DLL", EntryPoint = "WritePrivateProfileStringW",
              SetLastError = true,
              CharSet = CharSet.Unicode, ExactSpelling = true,
              CallingConvention = CallingConvention.StdCall)]
        private static extern Int32 WritePrivateProfileString(String lpSection,
                    String lpKey, String lpValue, String lpFileName);

        [DllImport("KERNEL32.DLL", EntryPoint = "GetPrivateProfileStringW",
              SetLastError = true,
              CharSet = CharSet.Unicode, ExactSpelling = true,
              CallingConvention = CallingConvention.StdCall)]
        private static extern Int32 GetPrivateProfileString(String lpAppName,
                    String lpKeyName, String lpDefault, String lpReturnString,
                    Int32 nSize, String lpFilename);
    }
}
