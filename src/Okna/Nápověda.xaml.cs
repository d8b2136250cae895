/*
 * Keeps the language passed in, readable through the Jazyk property, and closes the help window
 * when Konec runs.
 */
namespace Projekt.Okna {
	using System.Windows;
	using System.Windows.Controls;
	using Projekt.Třídy;
	
	
	public partial class Nápověda : Window {
		
		private Jazyk jazyk;
		
		public Jazyk Jazyk {
			get { return this.jazyk; }
		}
		
		public Nápověda(Jazyk jazyk) {
			this.InitializeComponent();
			this.jazyk = jazyk;
		}
		
		private void Konec(object sender, RoutedEventArgs e) {
			this.Close();
		}
	}
}
