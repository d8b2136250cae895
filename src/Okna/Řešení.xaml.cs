using System.Windows;
using System.Windows.Controls;

using Projekt.Hry;
using Projekt.Třídy;

namespace Projekt.Okna
{
	/// <summary> Okno se zobrazeným řešením </summary>
	public partial class Řešení : Window
	{
		private Jazyk jazyk;
		public Jazyk Jazyk { get { return jazyk; } }

		/// <summary>
		/// Vytvoří nové okno s řešením
		/// </summary>
		/// <param name="sudoku"> Hrací plocha Sudoku </param>
		/// <param name="jazyk"> Aktuální jazyk </param>
		public Řešení(SudokuTisk sudoku, Jazyk jazyk)
		{
			InitializeComponent();
			// With an owner, CenterOwner centres the window on the main window.
			Owner = Application.Current.MainWindow;
			this.jazyk = jazyk;
			DataContext = this;
			// The Viewbox scales the grid to the window size.
			hra.Child = sudoku;
		}

		/// <summary> Konec </summary>
		private void Konec(object sender, RoutedEventArgs e) { Close(); }
	}
}
