/*
 * Builds the credits text when the window is constructed. Two hyperlinks are created and appended,
 * under localized bold headings, to the translation and graphics text blocks. Clicking either link
 * opens its address with Process.Start, and a failure goes to HlavníOkno.ZpracovatVýjimku as a
 * warning instead of propagating.
 */
namespace Projekt.Okna {
	using System;
	using System.Diagnostics;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Documents;
	using Projekt.Třídy;
	
	
	public partial class OProgramu : Window {
		
		private Jazyk jazyk;
		
		public Jazyk Jazyk {
			get { return this.jazyk; }
		}
		
		public OProgramu(Jazyk jazyk) {
			this.InitializeComponent();
			this.jazyk = jazyk;
			
			// odkazy v textech
			Hyperlink odkaz1 = new Hyperlink(new Run("http://translator.example/")) { NavigateUri = new Uri("http://translator.example/") };
			// Both links share one handler, which reads the address back from the clicked link's
			// NavigateUri.
			odkaz1.Click += this.OtevřítOdkaz;
			
			Hyperlink odkaz2 = new Hyperlink(new Run("http://led24.de/")) { NavigateUri = new Uri("http://led24.de/") };
			odkaz2.Click += this.OtevřítOdkaz;
			
			// texty
			this.překlad.Inlines.Add(new Bold(new Run("• " + this.Jazyk["aboutProgram.translation.sk"])));
			// Each entry is a bold bullet heading, then a line break, then an indented line
			// starting with a dash.
			this.překlad.Inlines.Add(new LineBreak());
			this.překlad.Inlines.Add("   - Tomáš Vrba");
			this.překlad.Inlines.Add(new LineBreak());
			this.překlad.Inlines.Add("   - ");
			this.překlad.Inlines.Add(odkaz1);
			
			this.grafika.Inlines.Add(new Bold(new Run("• " + this.Jazyk["aboutProgram.graphics.iconSet"])));
			this.grafika.Inlines.Add(new LineBreak());
			this.grafika.Inlines.Add("   - ");
			this.grafika.Inlines.Add(odkaz2);
			this.grafika.Inlines.Add(new LineBreak());
			this.grafika.Inlines.Add(new LineBreak());
			this.grafika.Inlines.Add(new Bold(new Run("• " + this.Jazyk["aboutProgram.graphics.other"])));
			this.grafika.Inlines.Add(new LineBreak());
			this.grafika.Inlines.Add("   - Jiří Polák");
		}
		
		private void OtevřítOdkaz(object sender, RoutedEventArgs e) {
			try {
				// The sender must be a Hyperlink with NavigateUri set, and AbsoluteUri supplies
				// the full address string.
				Process.Start(((Hyperlink)sender).NavigateUri.AbsoluteUri);
			} catch (Exception ex) {
				HlavníOkno.ZpracovatVýjimku(ex.Message, "Warning");
			}
		}
		
		private void Konec(object sender, EventArgs e) {
			this.Close();
		}
	}
}
