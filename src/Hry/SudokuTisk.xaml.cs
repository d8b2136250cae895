/*
 * Builds a printable Sudoku board inside the mřížka grid: one bordered TextBlock per cell, with
 * its text, colors and border widths chosen from the game, the requested StavSudoku and the color
 * mode. For MaléŘešení the whole control is turned upside down. Barva passes each brush through
 * unchanged in color mode, and in any other mode swaps it for a gray brush of matching brightness.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Projekt.Třídy;

namespace Projekt.Hry {
    public partial class SudokuTisk : UserControl {
        public SudokuTisk(SudokuHra hra, StavSudoku stav, Barvy barvy = Barvy.Barevně) {
            InitializeComponent();

            var sudoku = hra.Sudoku;

            // Each pass adds one row and one column, so the grid ends up Velikost by Velikost.
            for (byte y = 0; y < sudoku.Velikost; y++) {
                mřížka.RowDefinitions.Add(new RowDefinition());
                mřížka.ColumnDefinitions.Add(new ColumnDefinition());

                for (byte x = 0; x < sudoku.Velikost; x++) {
                    // By default each cell draws only its right and bottom edges, so neighboring
                    // cells don't double up thin lines; the ohraničení flags (left, top, right,
                    // bottom, the same order as Thickness) widen a side to 2.
                    int okraj_s = 0;
                    int okraj_h = 0;
                    int okraj_p = 1;
                    int okraj_d = 1;

                    var xy = new XY(x, y);
                    var ohraničení = sudoku.Ohraničení(xy);
                    Číslo pole;

                    // The current game reads the player's number for the cell, and every other
                    // state reads the puzzle's stored number.
                    if (stav == StavSudoku.AktuálníHra) {
                        pole = hra.ČísloNaPolíčku(xy);
                    }
                    else {
                        pole = sudoku.Přečti(xy);
                    }

                    var textblok = new TextBlock();
                    textblok.Foreground = Barva(hra.BarvaPolíčka(xy), barvy);

                    // Text appears only for pre-filled cells or in the two solution states; in
                    // those states Hodnota must hold a value, or Value throws.
                    if (pole.Vyplnění == SudokuVlastnosti.Vyplnění.Předvyplněno || stav == StavSudoku.VyřešenáHra || stav == StavSudoku.MaléŘešení) {
                        textblok.Text = pole.Hodnota.Value.ToString();
                    }

                    if (stav == StavSudoku.VyřešenáHra || stav == StavSudoku.MaléŘešení) {
                        // In solution states the cells marked Nevyplněno get the 'correct' color,
                        // which sets the filled-in answers apart from the given ones.
                        if (pole.Vyplnění == SudokuVlastnosti.Vyplnění.Nevyplněno) {
                            textblok.Foreground = Barva(hra.BarvaDobře, barvy);
                        }
                    }

                    if (sudoku.Velikost > 9) {
                        textblok.FontSize = 20;
                    }

                    // Smaller boards get larger text: size 4 gives 80, 6 gives 62 and 8 gives 44,
                    // while size 9 keeps the default.
                    if (sudoku.Velikost < 9) {
                        textblok.FontSize = (80 - ((sudoku.Velikost - 4) * 9));
                    }

                    if (ohraničení[0]) {
                        okraj_s = 2;
                    }

                    if (ohraničení[1]) {
                        okraj_h = 2;
                    }

                    if (ohraničení[2]) {
                        okraj_p = 2;
                    }

                    if (ohraničení[3]) {
                        okraj_d = 2;
                    }

                    var border = new Border();
                    border.Background = Barva(hra.BarvaBuňka, barvy);
                    border.BorderBrush = Barva(hra.BarvaOhraničení, barvy);
                    border.BorderThickness = new Thickness(okraj_s, okraj_h, okraj_p, okraj_d);
                    border.Child = textblok;

                    Grid.SetColumn(border, x);
                    Grid.SetRow(border, y);

                    mřížka.Children.Add(border);
                }
            }

            if (stav == StavSudoku.MaléŘešení) {
                var skupina_transforms = new TransformGroup();
                skupina_transforms.Children.Add(new RotateTransform(180));

                this.RenderTransform = skupina_transforms;
            }
        }

        private SolidColorBrush Barva(SolidColorBrush barva, Barvy barvy) {
            if (barvy != Barvy.Barevně) {
                byte hodnota;
                Color původní_barva = barva.Color;

                // Weighted brightness: for (255, 51, 51) it is 76.5 + 30.09 + 5.61 = 112.2,
                // truncated to 112.
                hodnota = (byte)((původní_barva.R * 0.3) + (původní_barva.G * 0.59) + (původní_barva.B * 0.11));

                return new SolidColorBrush(Color.FromRgb(hodnota, hodnota, hodnota));
            }

            return barva;
        }
    }
}
