/*
 * Settings dialog that shows the interface flags as check boxes, the available languages in the
 * rozhraní_jazyk combo box and the seven scheme colors as clickable Border swatches, all taken
 * from the Nastavení object passed in. The constructor fills these controls once, and later
 * handlers react to the language choice, to color clicks and to the scheme selector. A picked
 * color is set on its swatch's background, while resetting the scheme replaces nastavení.Barvy
 * itself. The constructor and most handlers catch errors and pass their messages to
 * HlavníOkno.ZpracovatVýjimku as warnings.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Projekt.Třídy;
using Forms = System.Windows.Forms;

namespace Projekt.Okna {
    public partial class Nastavení : Window {
        private Projekt.Nastavení.Nastavení nastavení;

        public Projekt.Třídy.Jazyk Jazyk {
            get { return nastavení.Rozhraní.Jazyk;  }
        }

        public SortedList<string, Třídy.Jazyk> Jazyky{
            get { return jazyky; }
        }
        /// <summary>
        /// Loaded languages keyed by display name; the sorted keys give the combo box its
        /// alphabetical order.
        /// </summary>
        private SortedList<string, Třídy.Jazyk> jazyky = new SortedList<string, Třídy.Jazyk>();

        public Nastavení(Projekt.Nastavení.Nastavení nastavení) {
            try {
                InitializeComponent();

                this.nastavení = nastavení;

                rozhraní_pauzaPřiDeaktivaci.IsChecked = nastavení.Rozhraní.PauzaPřiDeaktivaci;
                rozhraní_dotazPředUkončením.IsChecked = nastavení.Rozhraní.DotazPředUkončením;
                rozhraní_kontrolovatAktualizace.IsChecked = nastavení.Rozhraní.KontrolovatAktualizace;

                NačístJazyky();
                NačístBarvy();
            }
            catch (Exception chyba) {
                HlavníOkno.ZpracovatVýjimku(chyba.Message, "Warning");
            }
        }

        private void NačístJazyky() {
            var soubory = Třídy.Jazyk.Seznam;
            Třídy.Jazyk jazyk;

            foreach (var soubor in soubory) {
                // The language code is the file name without extension; files that fail to load
                // are skipped, and a second language with the same Jméno makes Add throw.
                if (Třídy.Jazyk.ZkusitNačíst(System.IO.Path.GetFileNameWithoutExtension(soubor.Name), out jazyk)) {
                    if (jazyk.StavTextů != StavTextů.Úplné) { jazyk.DoplnitTexty("en"); }
                    jazyky.Add(jazyk.Jméno, jazyk);
                }
            }

            // The current language must be in the list, or the indexer throws; if its texts are
            // incomplete the automatic dialog is switched off, so selecting it shows only the
            // warning marker.
            if (jazyky[nastavení.Rozhraní.Jazyk.Jméno].StavTextů != StavTextů.Úplné) { nastavení.Rozhraní.ZobrazovatVarování = false; }

            foreach (string název in jazyky.Keys) {
                rozhraní_jazyk.Items.Add(new ComboBoxItem() { Content = název, IsSelected = nastavení.Rozhraní.Jazyk.Jméno == název });
            }
        }

        private void NačístBarvy() {
            var barvy = nastavení.Barvy;

            this.barvy_buňka.Background = barvy.Buňka;
            this.barvy_ohraničení.Background = barvy.Ohraničení;
            this.barvy_výběr.Background = barvy.Výběr;
            this.barvy_předvyplněno.Background = barvy.Předvyplněno;
            this.barvy_nezkontrolováno.Background = barvy.Nezkontrolováno;
            this.barvy_dobře.Background = barvy.Dobře;
            this.barvy_špatně.Background = barvy.Špatně;

            KontrolaBarev();
        }

        private void VýběrJazyku(object sender, EventArgs e) {
            try {
                string jméno = ((ComboBoxItem)rozhraní_jazyk.SelectedItem).Content.ToString();

                // Incomplete languages show the warning marker; the dialog pops up only while
                // ZobrazovatVarování is still on.
                if (jazyky[jméno].StavTextů != StavTextů.Úplné) {
                    this.rozhraní_varování.Visibility = Visibility.Visible;

                    if (nastavení.Rozhraní.ZobrazovatVarování) { Varování(null, null); }
                }
                else {
                    this.rozhraní_varování.Visibility = Visibility.Hidden;
                }
            }
            catch (Exception chyba) {
                HlavníOkno.ZpracovatVýjimku(chyba.Message, "Warning");
            }
        }

        private void Varování(object sender, EventArgs e) {
            MessageBox.Show(this, Jazyk["settings.interface.language.warningDialog.text"],
                Jazyk["settings.interface.language.warningDialog.title"], MessageBoxButton.OK, MessageBoxImage.Warning);

            // After one showing, the dialog no longer opens by itself.
            nastavení.Rozhraní.ZobrazovatVarování = false;
        }

        private void KontrolaBarev() {
            var barvy = new Projekt.Nastavení.Barvy();

            // Brushes are compared by their color strings, since the swatches and the fresh
            // defaults are different objects; if all seven match, the default entry 0 is selected,
            // and otherwise entry 1.
            if (barvy_buňka.Background.ToString() == barvy.Buňka.ToString() &&
                barvy_ohraničení.Background.ToString() == barvy.Ohraničení.ToString() &&
                barvy_výběr.Background.ToString() == barvy.Výběr.ToString() &&
                barvy_předvyplněno.Background.ToString() == barvy.Předvyplněno.ToString() &&
                barvy_nezkontrolováno.Background.ToString() == barvy.Nezkontrolováno.ToString() &&
                barvy_dobře.Background.ToString() == barvy.Dobře.ToString() &&
                barvy_špatně.Background.ToString() == barvy.Špatně.ToString()) {
                barvy_schéma.SelectedIndex = 0;
            }
            else {
                barvy_schéma.SelectedIndex = 1;
            }
        }

        private void ZobrazitColorDialog(object sender, EventArgs e) {
            try {
                // The sender must be a Border with a SolidColorBrush background, or the casts
                // throw and the error is reported.
                var barva_okraje = (Border)sender;
                var barva = ((SolidColorBrush)barva_okraje.Background).Color;

                var dialog = new Forms.ColorDialog();

                // The WinForms dialog uses System.Drawing colors, so the channels are copied
                // across in both directions, alpha included.
                dialog.Color = System.Drawing.Color.FromArgb(barva.A, barva.R, barva.G, barva.B);

                if (dialog.ShowDialog() == Forms.DialogResult.OK) {
                    barva_okraje.Background = new SolidColorBrush(Color.FromArgb(dialog.Color.A, dialog.Color.R, dialog.Color.G, dialog.Color.B));
                    KontrolaBarev();
                }
            }
            catch (Exception chyba) {
                HlavníOkno.ZpracovatVýjimku(chyba.Message, "Warning");
            }
        }

        private void DefaultníSchéma(object sender, EventArgs e) {
            try {
                // Calls made before the window has loaded, while the constructor is still setting
                // up the controls, leave the colors alone.
                if (!this.IsLoaded) { return; }

                // A new default scheme replaces the settings' colors; NačístBarvy then repaints
                // the swatches and KontrolaBarev selects entry 0.
                this.nastavení.Barvy = new Projekt.Nastavení.Barvy();
                NačístBarvy();
            }
            catch (Exception chyba) {
                HlavníOkno.ZpracovatVýjimku(chyba.Message, "Warning");
            }
        }

        private void Konec(object sender, EventArgs e) {
            this.Close();
        }
    }
}
