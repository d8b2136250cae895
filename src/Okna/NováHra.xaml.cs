/*
 * Sets up the new-game dialog from saved settings and the active language, offering board sizes
 * from 4x4 to 16x16. Picking size index 1, 3, 7 or 9 locks the shape selector to index 1. Choosing
 * the generator source reveals a warning label and shows the warning message box only while the
 * flag is still set.
 */
namespace Projekt.Okna {
	using System;
	using System.Windows;
	using System.Windows.Controls;
	using Projekt.Nastavení;
	using Projekt.Třídy;
	
	
	public partial class NováHra : Window {
		
		/// <summary>
		/// Starts true. The constructor clears it when the saved source is already the generator,
		/// and showing the warning dialog clears it as well.
		/// </summary>
		private bool zobrazovatVarování = true;
		
		public bool ZobrazovatVarování {
			get { return this.zobrazovatVarování; }
		}
		
		private Jazyk jazyk;
		
		public Jazyk Jazyk {
			get { return this.jazyk; }
		}
		
		public NováHra(Projekt.Nastavení.NováHra nastavení, Jazyk jazyk) {
			this.InitializeComponent();
			this.jazyk = jazyk;
			
			// Item index equals order minus 4, so index 0 is 4x4 and index 12 is 16x16. The 9x9
			// preselection is then replaced by the saved size index.
			for (byte i = 4; i <= 16; i++) {
				ComboBoxItem item = new ComboBoxItem();
				item.Content = i.ToString() + "x" + i.ToString();
				item.IsSelected = (i == 9);
				
				this.velikost.Items.Add(item);
			}
			
			this.obtížnost.SelectedIndex = nastavení.Obtížnost;
			this.velikost.SelectedIndex = nastavení.Velikost;
			this.tvar.SelectedIndex = nastavení.Tvar;
			this.diagonálně.IsChecked = nastavení.Diagonálně;
			
			this.zobrazovatVarování = (nastavení.ZobrazovatVarování && nastavení.Zdroj != 1);
			
			this.zdrojDatabáze.IsChecked = (nastavení.Zdroj == 0);
			this.zdrojGenerátor.IsChecked = (nastavení.Zdroj == 1);
		}
		
		private void VýběrVelikosti(object sender, SelectionChangedEventArgs e) {
			switch (this.velikost.SelectedIndex) {
				case 1:	// řády 5, 7, 11 a 13 nemají nestandardní tvary
				case 3:
				case 7:
				case 9:
					// Forces shape index 1 and disables the selector, so no other shape can be
					// chosen for these sizes.
					this.tvar.SelectedIndex = 1;
					this.tvar.IsEnabled = false;
					break;
				default:
					this.tvar.IsEnabled = true;
					break;
			}
		}
		
		private void ZobrazitVarování(object sender, EventArgs e) {
			if (this.zdrojGenerátor.IsChecked == true) {
				this.varování.Visibility = System.Windows.Visibility.Visible;
				
				if (this.zobrazovatVarování) {
					this.Varování(null, null);
				}
			} else {
				this.varování.Visibility = System.Windows.Visibility.Hidden;
			}
		}
		
		private void Varování(object sender, EventArgs e) {
			MessageBox.Show(this, this.Jazyk["newGame.source.warningDialog.text"], this.Jazyk["newGame.source.warningDialog.title"], MessageBoxButton.OK, MessageBoxImage.Warning);
			
			this.zobrazovatVarování = false;
		}
		
		private void Konec(object sender, EventArgs e) {
			this.Close();
		}
	}
}
