/*
 * Shows one sudoku as a clickable WPF grid of bordered text cells, keeps the player's entries
 * apart from the puzzle's solution, and saves or reloads a game as XML. Setup runs in a fixed
 * order: the constructor builds the cells from the Sudoku, starts a one-second timer once the
 * control loads, and attaches the key handler to the main window. Clicks select a cell or switch
 * it into candidate mode, and key presses then edit the selected cell. Zkontrolovat and Řešení
 * compare the entries against the Sudoku and can end the game, which stops the timer. Restartovat
 * clears the entries and the end-of-game state.
 */
using Projekt.Hry;
using static Projekt.Hry.SudokuVlastnosti;
using Projekt.Třídy;
using Projekt.Nastavení;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Xml;

namespace Projekt.Hry
{
    public partial class SudokuHra : UserControl
    {
        /// <summary>
        /// Maps each grid coordinate to the Border drawn for it. It is filled once in
        /// NačteníMřížky, and every later lookup assumes every coordinate is present.
        /// </summary>
        private Dictionary<XY, Border> políčka;
        /// <summary>
        /// Reverse of políčka, so a clicked or selected Border can be turned back into its
        /// coordinate.
        /// </summary>
        private Dictionary<Border, XY> souřadnice;
        /// <summary>
        /// The player's current entry per cell: a prefilled cell holds the Sudoku's own Číslo, and
        /// any other cell holds what was typed, or an empty Číslo. Checking, saving and
        /// ČísloNaPolíčku read from here, never from the grid text.
        /// </summary>
        private Dictionary<XY, Číslo> čísla;

        /// <summary>
        /// The selected cell, or null. Key presses are ignored while it is null.
        /// </summary>
        private Border vybranéPolíčko;
        /// <summary>
        /// Políčka přepnutá dvojklikem na kandidátní čísla a kandidát naposledy zadaný klávesami.
        /// </summary>
        private HashSet<XY> kandidáti = new HashSet<XY>();
        /// <summary>
        /// Digits typed so far for a candidate cell, kept so that a second digit can extend the
        /// first into a two-digit candidate. Selecting a cell or pressing any non-digit key clears
        /// it.
        /// </summary>
        private string zadání = String.Empty;

        /// <summary>
        /// The source of the solution: for cells that are not prefilled, Přečti still returns the
        /// expected value, and checking and solving compare against it.
        /// </summary>
        private Sudoku sudoku;
        /// <summary>
        /// Once true, selection, mode switching and key input are ignored, and Zkontrolovat and
        /// Řešení throw.
        /// </summary>
        private bool konecHry;
        private bool pauza;
        private string místoUložení = String.Empty;
        /// <summary>
        /// Advances Minuty and Sekundy. It is disabled while the game is paused or over.
        /// </summary>
        private DispatcherTimer časovač;
        private Nastavení.Barvy barvy;

        public event PřiPauze PauzaVyvolána;
        public event PřiZměněČasu ČasZměněn;

        /// <summary>
        /// The setter can't undo an ended game: any assignment after the field is true throws. So
        /// internal code that must clear the flag writes the field directly, and setting it also
        /// switches the timer.
        /// </summary>
        public bool KonecHry
        {
            get => konecHry;
            set
            {
                if (konecHry)
                    throw new GameOverException();

                konecHry = value;
                časovač.IsEnabled = !konecHry;
            }
        }

        public Sudoku Sudoku
        {
            get => sudoku;
        }

        public string MístoUložení
        {
            get => místoUložení;
        }

        /// <summary>
        /// Ignored after the game ends. A real change toggles the timer and raises PauzaVyvolána.
        /// Assigning the current value does nothing, so it neither starts the timer nor raises the
        /// event.
        /// </summary>
        public bool Pauza
        {
            get => pauza; 
            set
            {
                if (konecHry)
                    return;

                if (pauza != value)
                {
                    pauza = value;
                    časovač.IsEnabled = !pauza;
                    PauzaVyvolána?.Invoke();
                }
            }
        }

        /// <summary>
        /// The bindings name the brush properties below by path and resolve against DataContext,
        /// which is this control. One Binding instance is shared by every cell that uses that
        /// colour.
        /// </summary>
        private
            Binding barvaBuňka = new Binding("BarvaBuňka")
        ,   barvaOhraničení = new Binding("BarvaOhraničení")
        ,   barvaVýběr = new Binding("BarvaVýběr")
        ,   barvaPředvyplněno = new Binding("BarvaPředvyplněno")
        ,   barvaNezkontrolováno = new Binding("BarvaNezkontrolováno")
        ,   barvaDobře = new Binding("BarvaDobře")
        ,   barvaŠpatně = new Binding("BarvaŠpatně");
        /// <summary>
        /// Plain auto-properties copied from the colour settings in ZměnaBarev. Bindings see new
        /// values only after DataContext is reset.
        /// </summary>
        public SolidColorBrush BarvaBuňka { get; set; }
        public SolidColorBrush BarvaOhraničení { get; set; }
        public SolidColorBrush BarvaVýběr { get; set; }
        public SolidColorBrush BarvaPředvyplněno { get; set; }
        public SolidColorBrush BarvaNezkontrolováno { get; set; }
        public SolidColorBrush BarvaDobře { get; set; }
        public SolidColorBrush BarvaŠpatně { get; set; }

        /// <summary>
        /// Elapsed play time. Sekundy stays in 0–59 because the timer rolls it into Minuty.
        /// </summary>
        public Int16 Minuty { get; set; }
        public Byte Sekundy { get; set; }

        /// <summary>
        /// A null Sudoku throws before any UI is built. The colours must be applied before the grid
        /// is built, because the cell bindings resolve through DataContext. The caller must later
        /// call Destruktor to detach the key handler attached at the end.
        /// </summary>
        public SudokuHra(Sudoku sudoku, Nastavení.Barvy barvy)
        {
            if (sudoku == null)
                throw new ArgumentNullException();

            InitializeComponent();
            this.barvy = barvy;
            ZměnaBarev();

            Minuty = 0;
            Sekundy = 0;

            // Each tick adds one second. At 60 seconds the counter resets and Minuty increases,
            // for example 2:59 becomes 3:00, and ČasZměněn lets listeners redraw the time.
            časovač = new DispatcherTimer() { Interval = new TimeSpan(0, 0, 1) };
            časovač.Tick += (object x, EventArgs y) =>
            {
                Sekundy += 1;

                if (Sekundy >= 60)
                {
                    Sekundy = 0;
                    Minuty += 1;
                }

                ČasZměněn?.Invoke();
            };

            // The timer starts only once the control is loaded, and not at all if a pause was set
            // before that.
            Loaded += (object x, RoutedEventArgs y) =>
            {
                if (!pauza)
                    časovač.Start();
            };

            // Needed so the colour bindings created in NačteníMřížky find the brush properties on
            // this control.
            DataContext = this;

            this.sudoku = sudoku;
            NačteníMřížky();
            // Keys are taken from the whole main window, not this control, so typing works
            // wherever keyboard focus is.
            Application.Current.MainWindow.KeyDown += StisknutíKlávesy;
        }

        /// <summary>
        /// Builds a square Velikost × Velikost grid. It creates one Border and TextBlock per cell,
        /// records them in both lookup maps, and seeds čísla: the Sudoku's Číslo for prefilled
        /// cells and an empty Číslo for the rest.
        /// </summary>
        private void NačteníMřížky()
        {
            políčka = new Dictionary<XY, Border>();
            souřadnice = new Dictionary<Border, XY>();
            čísla = new Dictionary<XY, Číslo>();

            for (byte gridY = 0; gridY < sudoku.Velikost; gridY++)
            {
                // One row and one column per outer step keeps the grid square.
                mřížka.RowDefinitions.Add(new RowDefinition());
                mřížka.ColumnDefinitions.Add(new ColumnDefinition());
                for (byte gridX = 0; gridX < sudoku.Velikost; gridX++)
                {
                    // Each cell draws only its right and bottom edges at width 1, so neighbouring
                    // cells share a single thin line. Edges flagged by the Sudoku are widened to
                    // 2.
                    byte
                        ohraničeníLevá = 0,
                        ohraničeníHorní = 0,
                        ohraničeníPravá = 1,
                        ohraničeníDolní = 1;
                    XY souřadnice = new XY(gridX, gridY);
                    // The four flags are read in the order left, top, right, bottom and matched to
                    // the Thickness arguments below.
                    bool[] ohraničení = sudoku.Ohraničení(souřadnice);
                    Číslo číslo = sudoku.Přečti(souřadnice);

                    TextBlock textBuňky = new TextBlock();
                    // Only prefilled cells get text and the prefilled colour here. Other cells
                    // start blank and are coloured when typed into.
                    if (číslo.Vyplnění == Vyplnění.Předvyplněno)
                    {
                        textBuňky.Text = číslo.Hodnota.Value.ToString();
                        textBuňky.SetBinding(TextBlock.ForegroundProperty, barvaPředvyplněno);
                        čísla.Add(souřadnice, číslo);
                    }
                    else
                        čísla.Add(souřadnice, new Číslo(null, Vyplnění.Nevyplněno, null));

                    // Larger grids get a fixed small font, and smaller grids get a bigger one: 80
                    // − (n − 4) × 9 gives 80 for n = 4 and 62 for n = 6. A size of exactly 9 keeps
                    // the default font size.
                    if (sudoku.Velikost > 9)
                        textBuňky.FontSize = 20;
                    if (sudoku.Velikost < 9)
                        textBuňky.FontSize = 80 - (sudoku.Velikost - 4) * 9;

                    if (ohraničení[0]) ohraničeníLevá = 2;
                    if (ohraničení[1]) ohraničeníHorní = 2;
                    if (ohraničení[2]) ohraničeníPravá = 2;
                    if (ohraničení[3]) ohraničeníDolní = 2;

                    Border border = new Border();
                    border.SetBinding(Border.BackgroundProperty, barvaBuňka);
                    border.SetBinding(Border.BorderBrushProperty, barvaOhraničení);
                    border.BorderThickness = new Thickness(
                        ohraničeníLevá, ohraničeníHorní, 
                        ohraničeníPravá, ohraničeníDolní
                    );
                    border.Child = textBuňky;
                    // A single click selects or deselects the cell. The second click of a double
                    // click arrives with ClickCount 2 and toggles candidate mode, after the first
                    // click has already run VybratPolíčko.
                    border.MouseLeftButtonDown += (object s, MouseButtonEventArgs e) => 
                    {
                        if (e.ClickCount == 1)
                            VybratPolíčko((Border)s);
                        else if (e.ClickCount > 1)
                            RežimPolíčka((Border)s);
                    };
                    Grid.SetColumn(border, gridX);
                    Grid.SetRow(border, gridY);

                    políčka.Add(souřadnice, border);
                    this.souřadnice.Add(border, souřadnice);

                    mřížka.Children.Add(border);
                }
            }
        }

        /// <summary>
        /// Copies the brushes from the stored settings, then sets DataContext to null and back so
        /// every binding reads the brushes again.
        /// </summary>
        public void ZměnaBarev()
        {
            BarvaBuňka = barvy.Buňka;
            BarvaOhraničení = barvy.Ohraničení;
            BarvaVýběr = barvy.Výběr;
            BarvaPředvyplněno = barvy.Předvyplněno;
            BarvaNezkontrolováno = barvy.Nezkontrolováno;
            BarvaDobře = barvy.Dobře;
            BarvaŠpatně = barvy.Špatně;
            DataContext = null;
            DataContext = this;
        }
        /// <summary>
        /// Replaces the stored settings and applies them at once.
        /// </summary>
        public void ZměnaBarev(Nastavení.Barvy barvy)
        {
            this.barvy = barvy;
            ZměnaBarev();
        }

        /// <summary>
        /// The same Binding can colour either the cell background or, when text is true, the
        /// digit's foreground. Rebinding replaces whatever colour binding the property had.
        /// </summary>
        private void ObarvitPolíčko(Border políčko, Binding binding, bool text = false)
        {
            if (text)
                ((TextBlock)políčko.Child).SetBinding(TextBlock.ForegroundProperty, binding);
            else
                políčko.SetBinding(Border.BackgroundProperty, binding);
        }

        /// <summary>
        /// Returns the previous selection to the cell colour. Passing the selected cell again
        /// deselects it, and passing null clears the selection. It does nothing after the game
        /// ends, so callers that end the game deselect first.
        /// </summary>
        private void VybratPolíčko(Border políčko)
        {
            if (konecHry)
                return;

            // Moving to another cell must not let a pending candidate digit combine with the next
            // key press.
            zadání = String.Empty;
            if (vybranéPolíčko != null)
                ObarvitPolíčko(vybranéPolíčko, barvaBuňka);

            if (políčko != null)
            {
                if (vybranéPolíčko == null || !vybranéPolíčko.Equals(políčko))
                {
                    vybranéPolíčko = políčko;
                    ObarvitPolíčko(políčko, barvaVýběr);
                }
                else
                {
                    vybranéPolíčko = null;
                }
            }
            else
                vybranéPolíčko = null;
        }

        /// <summary>
        /// Does nothing for prefilled cells or after the game ends. Otherwise it toggles the cell's
        /// membership in kandidáti and wipes the cell in both modes, so a value and candidates are
        /// never kept together.
        /// </summary>
        private void RežimPolíčka(Border políčko)
        {
            XY xy = souřadnice[políčko];
            if (konecHry || sudoku.Přečti(xy).Vyplnění == Vyplnění.Předvyplněno)
                return;

            // Přepíná mezi zadáváním hodnoty a kandidátních čísel; políčko začne prázdné.
            if (!kandidáti.Remove(xy))
                kandidáti.Add(xy);
            // Switching in either direction discards the current entry and its text.
            čísla[xy] = new Číslo(null, Vyplnění.Nevyplněno, null);
            ((TextBlock)políčko.Child).Text = String.Empty;
            zadání = String.Empty;

            // První klik dvojkliku mohl vybrané políčko odznačit.
            if (!políčko.Equals(vybranéPolíčko))
                VybratPolíčko(políčko);
        }

        /// <summary>
        /// Zobrazí kandidátní čísla políčka menším písmem.
        /// </summary>
        private void ZobrazitKandidáty(XY xy)
        {
            // Replaces the cell text with its candidates, sorted ascending and joined by spaces,
            // at half the cell's font size. For example, candidates 7, 2 and 5 show as "2 5 7".
            TextBlock text = (TextBlock)políčka[xy].Child;
            text.Text = String.Empty;
            text.TextWrapping = TextWrapping.Wrap;
            text.Inlines.Add(new Run(String.Join(" ", čísla[xy].Čísla.OrderBy(k => k))) { FontSize = text.FontSize / 2 });
        }

        /// <summary>
        /// Returns true only when every cell that is not prefilled holds its solution value. Wrong
        /// values are coloured as errors and right ones as correct. Empty cells, including
        /// candidate cells, leave the game running. A completed check deselects and ends the game
        /// through KonecHry, which stops the timer. It throws if the game has already ended.
        /// </summary>
        public bool Zkontrolovat()
        {
            if (konecHry)
                throw new GameOverException();

            // Unpausing must happen while the game is still running, because the Pauza setter
            // ignores changes once it is over.
            Pauza = false;
            // The field is used as an "all correct" flag for the loop. Any wrong or empty cell
            // sets it back to false.
            konecHry = true;
            for (byte y = 0; y < sudoku.Velikost; y++)
            {
                for (byte x = 0; x < sudoku.Velikost; x++)
                {
                    XY xy = new XY(x, y);
                    Číslo číslo = sudoku.Přečti(xy);

                    if (číslo.Vyplnění != Vyplnění.Předvyplněno)
                    {
                        // A typed value that differs from the solution, for example 3 where 5 is
                        // expected, is marked wrong, and checking moves on to the next cell.
                        if (čísla[xy].Hodnota != null &&
                            (čísla[xy].Hodnota != číslo.Hodnota || čísla[xy].Hodnota.HasValue != číslo.Hodnota.HasValue))
                        {
                            ObarvitPolíčko(políčka[xy], barvaŠpatně, true);
                            konecHry = false;
                            continue;
                        }
                    }
                    // A matching value gets the correct colour. A cell with no value fails this
                    // comparison and is handled below.
                    if (číslo.Vyplnění != Vyplnění.Předvyplněno)
                    {
                        if (čísla[xy].Hodnota == číslo.Hodnota)
                        {
                            ObarvitPolíčko(políčka[xy], barvaDobře, true);
                            continue;
                        }
                    }
                    // Only a cell that is still empty stops the game from ending. Prefilled cells
                    // always hold a value and pass.
                    if (čísla[xy].Hodnota == null)
                        konecHry = false;
                }
            }

            // The flag is cleared first so that VybratPolíčko does not return early and the
            // KonecHry setter does not throw, and then the game is ended properly.
            if (konecHry)
            {
                konecHry = false;
                VybratPolíčko(null);
                KonecHry = true;
            }

            return konecHry;
        }

        /// <summary>
        /// Writes the solution into every cell and into čísla, marks all cells that are not
        /// prefilled as correct, and ends the game. It throws if the game has already ended.
        /// </summary>
        public void Řešení()
        {
            if (konecHry)
                throw new GameOverException();

            Pauza = false;
            VybratPolíčko(null);
            for (byte y = 0; y < sudoku.Velikost; y++)
            {
                for (byte x = 0; x < sudoku.Velikost; x++)
                {
                    XY xy = new XY(x, y);
                    Číslo číslo = sudoku.Přečti(xy);
                    ((TextBlock)políčka[xy].Child).Text = číslo.Hodnota.ToString();
                    čísla[xy] = číslo;

                    if (číslo.Vyplnění != Vyplnění.Předvyplněno)
                        ObarvitPolíčko(políčka[xy], barvaDobře, true);
                }
            }

            KonecHry = true;
        }

        /// <summary>
        /// Returns every cell that is not prefilled to blank with an empty entry, leaves candidate
        /// mode everywhere, and zeroes the clock. This works after the game has ended too, because
        /// the end flag is cleared through the field and not through the throwing setter.
        /// </summary>
        public void Restartovat()
        {
            VybratPolíčko(null);
            kandidáti.Clear();
            for (byte y = 0; y < sudoku.Velikost; y++)
            {
                for (byte x = 0; x < sudoku.Velikost; x++)
                {
                    XY xy = new XY(x, y);
                    Číslo číslo = sudoku.Přečti(xy);
                    if (číslo.Vyplnění == Vyplnění.Předvyplněno)
                    {
                        ((TextBlock)políčka[xy].Child).Text = číslo.Hodnota.ToString();
                        čísla[xy] = číslo;
                    }
                    else
                    {
                        ((TextBlock)políčka[xy].Child).Text = String.Empty;
                        čísla[xy] = new Číslo(null, Vyplnění.Nevyplněno, null);
                        // Clears the correct or wrong text colour that a check or the solution
                        // left behind.
                        ObarvitPolíčko(políčka[xy], barvaBuňka, true);
                    }
                }
            }

            Minuty = 0;
            Sekundy = 0;
            ČasZměněn?.Invoke();

            // The flag must be cleared before Pauza is set, otherwise that setter would ignore the
            // change.
            konecHry = false;
            Pauza = false;
            // Started explicitly, because Pauza = false does nothing when the game was not paused,
            // and the timer may have been stopped by the game ending.
            časovač.Start();
        }

        /// <summary>
        /// The current text brush of a cell shows its state: prefilled, unchecked, correct or
        /// wrong.
        /// </summary>
        public SolidColorBrush BarvaPolíčka(XY xy)
        {
            return (SolidColorBrush)((TextBlock)políčka[xy].Child).Foreground;
        }

        /// <summary>
        /// The player's entry, not the solution.
        /// </summary>
        public Číslo ČísloNaPolíčku(XY xy)
        {
            return čísla[xy];
        }

        /// <summary>
        /// Handles keys for the selected cell: arrows move the selection with wrap-around,
        /// Backspace and Delete clear, and digit keys enter a value or toggle a candidate. It does
        /// nothing without a selection or after the game ends, and any handled key also ends a
        /// pause.
        /// </summary>
        public void StisknutíKlávesy(object sender, KeyEventArgs e)
        {
            if (vybranéPolíčko == null || e == null || konecHry)
                return;

            // Any key press while a cell is selected resumes the game.
            Pauza = false;

            TextBlock text = (TextBlock)vybranéPolíčko.Child;
            XY souřadnice = this.souřadnice[vybranéPolíčko];
            switch (e.Key)
            {
                case Key.Back:
                    if (sudoku.Přečti(souřadnice).Vyplnění != Vyplnění.Předvyplněno)
                    {
                        // On a two-digit value, Backspace keeps the first digit: for "16",
                        // Substring(0, 1) gives "1", and the entry becomes 1. Shorter values and
                        // candidate cells are cleared entirely.
                        Int32 délka = text.Text.Length;
                        if (délka > 1 && !kandidáti.Contains(souřadnice))
                        { 
                            text.Text = text.Text.Substring(délka - 2, délka - 1);
                            čísla[souřadnice] = new Číslo(Int32.Parse(text.Text), Vyplnění.Vyplněno, null);
                        }
                        else
                        {
                            text.Text = "";
                            čísla[souřadnice] = new Číslo(null, Vyplnění.Nevyplněno, null);
                        }
                    }

                    e.Handled = true;
                    break;

                // Clears the whole entry. Unlike the other keys, it leaves the event unhandled.
                case Key.Delete:
                    if (sudoku.Přečti(souřadnice).Vyplnění != Vyplnění.Předvyplněno)
                    {
                        text.Text = "";
                        čísla[souřadnice] = new Číslo(null, Vyplnění.Nevyplněno, null);
                    }
                    break;

                // Moving left from the first column goes to the end of the row above. From the
                // top-left cell it goes to the bottom-right cell.
                case Key.Left:
                    if (souřadnice.X != 0)
                        VybratPolíčko(políčka[new XY(souřadnice.X - 1, souřadnice.Y)]);
                    else if (souřadnice.Y != 0)
                        VybratPolíčko(políčka[new XY(sudoku.Velikost - 1, souřadnice.Y - 1)]);
                    else
                        VybratPolíčko(políčka[new XY(sudoku.Velikost - 1, sudoku.Velikost - 1)]);

                    e.Handled = true;
                    break;

                // Moving right from the last column goes to the start of the next row. From the
                // bottom-right cell it goes back to (0, 0).
                case Key.Right:
                    if (souřadnice.X != sudoku.Velikost - 1)
                        VybratPolíčko(políčka[new XY(souřadnice.X + 1, souřadnice.Y)]);
                    else if (souřadnice.Y != sudoku.Velikost - 1)
                        VybratPolíčko(políčka[new XY(0, souřadnice.Y + 1)]);
                    else
                        VybratPolíčko(políčka[new XY(0, 0)]);

                    e.Handled = true;
                    break;

                // Vertical moves wrap within the same column.
                case Key.Up:
                    if (souřadnice.Y != 0)
                        VybratPolíčko(políčka[new XY(souřadnice.X, souřadnice.Y - 1)]);
                    else
                        VybratPolíčko(políčka[new XY(souřadnice.X, sudoku.Velikost - 1)]);

                        e.Handled = true;
                    break;

                case Key.Down:
                    if (souřadnice.Y != sudoku.Velikost - 1)
                        VybratPolíčko(políčka[new XY(souřadnice.X, souřadnice.Y + 1)]);
                    else
                        VybratPolíčko(políčka[new XY(souřadnice.X, 0)]);

                    e.Handled = true;
                    break;
            }

            // Matches both the top-row keys (D0–D9) and the numeric keypad keys (NumPad0–NumPad9).
            // Group 2 is the digit.
            Match číslo = Regex.Match(e.Key.ToString(), @"^(D|NumPad)([0-9])$");
            if (číslo.Success)
            {
                // Kandidáti se skládají z číslic stejně jako hodnota, od naposledy zadaného.
                bool kandidát = kandidáti.Contains(souřadnice);
                // The candidate list is replaced by the last typed candidate so that the digit
                // logic below can extend it. ZobrazitKandidáty redraws the list afterwards.
                if (kandidát)
                    text.Text = zadání;

                if (sudoku.Přečti(souřadnice).Vyplnění != Vyplnění.Předvyplněno)
                {
                    Byte číslice = Byte.Parse(číslo.Groups[2].Value);
                    // Grids up to size 9 take single digits from 1 to Velikost. Zero and digits
                    // above the size are left unhandled and change nothing.
                    if (číslice <= sudoku.Velikost && sudoku.Velikost < 10 && číslice > 0)
                    {
                        text.Text = číslice.ToString();
                        e.Handled = true;
                    }
                    else if (sudoku.Velikost > 9)
                    {
                        // On larger grids, an empty or already two-digit cell starts a new number.
                        // A leading zero is refused.
                        if ((text.Text.Length == 0 || text.Text.Length == 2) && číslice > 0)
                        {
                            text.Text = číslice.ToString();
                            e.Handled = true;
                        }
                        else if (text.Text.Length == 1)
                        {
                            // A second digit joins the first when the result fits the grid. With
                            // size 16, 1 then 6 gives 16, while 2 then 5 would give 25, so 5
                            // starts a new number. A zero that does not fit is ignored.
                            String textDvojčíslí = text.Text + číslice.ToString();
                            Byte dvojčíslí = Byte.Parse(textDvojčíslí);
                            if (dvojčíslí <= sudoku.Velikost)
                            {
                                text.Text = textDvojčíslí;
                                e.Handled = true;
                            }
                            else if (číslice > 0)
                            {
                                text.Text = číslice.ToString();
                                e.Handled = true;
                            }
                        }
                    }

                    // Only an accepted digit changes the stored entry. Normal cells store it as a
                    // typed value, and the text is marked as not yet checked.
                    if (e.Handled)
                    {
                        if (kandidát)
                        {
                            // Dvojčíslí (1 a 6 dává 16) nahradí kandidáta, kterého rozšířilo.
                            List<int> kandidátní = čísla[souřadnice].Čísla;
                            // When two digits have been joined, the single-digit candidate added
                            // on the previous press is toggled back out. Then the joined number is
                            // toggled: typing 1 then 6 leaves only 16 in the candidates.
                            if (text.Text.Length == 2 && !kandidátní.Remove(Int32.Parse(zadání)))
                                kandidátní.Add(Int32.Parse(zadání));
                            if (!kandidátní.Remove(Int32.Parse(text.Text)))
                                kandidátní.Add(Int32.Parse(text.Text));
                            zadání = text.Text;
                        }
                        else
                            čísla[souřadnice] = new Číslo(Int32.Parse(text.Text), Vyplnění.Vyplněno, null);
                        ObarvitPolíčko(vybranéPolíčko, barvaNezkontrolováno, true);
                    }
                }

                // Runs even when the digit was refused, because the text was overwritten with
                // zadání above.
                if (kandidát)
                    ZobrazitKandidáty(souřadnice);
            }
            else
                zadání = String.Empty;
        }

        /// <summary>
        /// Remembers the path, so later calls to the overload without arguments write to the same
        /// file.
        /// </summary>
        public void Uložit(string místoUložení)
        {
            this.místoUložení = místoUložení;
            Uložit();
        }
        /// <summary>
        /// Writes the XML file at místoUložení. Generátor holds the puzzle's difficulty, diagonal
        /// flag, size and shape, and contains two child elements: Čísla, with every cell's solution
        /// value and fill state in row order, and Oblasti, with each region's coordinates. A
        /// separate Hra element holds the elapsed time and one Políčko per entry in čísla, with
        /// candidates as child Číslo elements. Načíst reads this layout back.
        /// </summary>
        public void Uložit()
        {
            // Indented UTF-8 output. The using block closes the file when writing ends or fails.
            using (XmlTextWriter writer = new XmlTextWriter(místoUložení, Encoding.UTF8)
            { Formatting = Formatting.Indented })
            {
                writer.WriteStartDocument();

                writer.WriteStartElement("Save");
                writer.WriteAttributeString("Verze", "1.0");
                writer.WriteAttributeString("Hra", "Sudoku");

                // Generátor is left open, so Čísla and Oblasti become its children. It is closed
                // after Oblasti.
                writer.WriteStartElement("Generátor");
                writer.WriteAttributeString("Obtížnost", sudoku.Obtížnost.ToString());
                writer.WriteAttributeString("Diagonálně", sudoku.Diagonálně.ToString());
                writer.WriteAttributeString("Velikost", sudoku.Velikost.ToString());
                writer.WriteAttributeString("Tvar", sudoku.Tvar.ToString());

                writer.WriteStartElement("Čísla");

                for (int y = 0; y < sudoku.Velikost; y++)
                {
                    for (int x = 0; x < sudoku.Velikost; x++)
                    {
                        writer.WriteStartElement("Číslo");

                        Číslo číslo = sudoku.Přečti(new XY(x, y));

                        writer.WriteAttributeString("X", x.ToString());
                        writer.WriteAttributeString("Y", y.ToString());
                        // Here the values come from the Sudoku. Načíst requires each of them to
                        // parse as an integer.
                        writer.WriteAttributeString("Hodnota", číslo.Hodnota.ToString());
                        writer.WriteAttributeString("Vyplnění", číslo.Vyplnění.ToString());

                        writer.WriteEndElement();
                    }
                }

                writer.WriteEndElement();

                // One Oblast per region, each listing its cells as XY elements.
                writer.WriteStartElement("Oblasti");

                foreach (List<XY> oblast in sudoku.Oblasti)
                {
                    writer.WriteStartElement("Oblast");

                    foreach (XY xy in oblast)
                    {
                        writer.WriteStartElement("XY");
                        writer.WriteAttributeString("X", xy.X.ToString());
                        writer.WriteAttributeString("Y", xy.Y.ToString());
                        writer.WriteEndElement();
                    }

                    writer.WriteEndElement();
                }

                writer.WriteEndElement();
                writer.WriteEndElement();

                // The player's state. An empty Hodnota stands for a cell without a value, since a
                // nullable int with no value prints as an empty string.
                writer.WriteStartElement("Hra");
                writer.WriteAttributeString("Minuty", Minuty.ToString());
                writer.WriteAttributeString("Sekundy", Sekundy.ToString());

                foreach (KeyValuePair<XY, Číslo> pár in čísla)
                {
                    XY políčko = pár.Key;
                    Číslo číslo = pár.Value;
                    writer.WriteStartElement("Políčko");

                    writer.WriteAttributeString("X", políčko.X.ToString());
                    writer.WriteAttributeString("Y", políčko.Y.ToString());
                    writer.WriteAttributeString("Hodnota", číslo.Hodnota.ToString());
                    writer.WriteAttributeString("Vyplnění", číslo.Vyplnění.ToString());
                    // Candidate lists are written only when non-empty, so cells in candidate mode
                    // with nothing chosen save as plain value-less cells.
                    if (číslo.Čísla != null && číslo.Čísla.Count > 0)
                    {
                        foreach (int kandidát in číslo.Čísla)
                            writer.WriteElementString("Číslo", kandidát.ToString());
                    }

                    writer.WriteEndElement();
                }

                writer.WriteEndElement();
                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Reads a file written by Uložit and builds a new game from it. It throws FormatException
        /// when a required element or attribute is missing or fails to parse, when a region's cell
        /// count differs from the size, or when the region count differs from the size. The
        /// returned game already listens for key presses, so it needs Destruktor like any other.
        /// </summary>
        public static SudokuHra Načíst(String místoUložení, Nastavení.Barvy barvy)
        {
            // DTD processing is prohibited, so a file that contains a DTD makes the reader throw
            // instead of processing it.
            using (XmlTextReader čtečka = new XmlTextReader(místoUložení) { DtdProcessing = DtdProcessing.Prohibit })
            {
                Obtížnost obtížnost;
                Int32 velikost;
                Tvar tvar;
                // Difficulty, size and shape must all parse, or loading stops here.
                if (!čtečka.ReadToFollowing("Generátor") ||
                    !Enum.TryParse(čtečka.GetAttribute("Obtížnost"), out obtížnost) ||
                    !Int32.TryParse(čtečka.GetAttribute("Velikost"), out velikost) ||
                    !Enum.TryParse(čtečka.GetAttribute("Tvar"), out tvar))
                {
                    throw new FormatException();
                }
                // Matches how bool.ToString writes true. Any other text, or a missing attribute,
                // means false.
                Boolean diagonálně = čtečka.GetAttribute("Diagonálně") == "True";

                // The arrays are indexed [x, y] and filled from the Číslo elements. Cells the file
                // does not list stay 0 with the enum's default fill state.
                Int32[,] hodnotyNaPolíčkách = new Int32[velikost, velikost];
                Vyplnění[,] vyplnění = new Vyplnění[velikost, velikost];
                List<List<XY>> oblasti = new List<List<XY>>();

                // Steps inside Generátor. The loop then handles its children by name and skips any
                // other element.
                čtečka.ReadStartElement();
                while (čtečka.IsStartElement())
                {
                    if (čtečka.IsStartElement("Čísla"))
                    {
                        čtečka.ReadStartElement();
                        while (čtečka.IsStartElement())
                        {
                            if (čtečka.IsStartElement("Číslo"))
                            {
                                Int32 x, y, hodnota;
                                Vyplnění vyplněníČísla;
                                if (!Int32.TryParse(čtečka.GetAttribute("X"), out x) ||
                                    !Int32.TryParse(čtečka.GetAttribute("Y"), out y) ||
                                    !Int32.TryParse(čtečka.GetAttribute("Hodnota"), out hodnota) ||
                                    !Enum.TryParse(čtečka.GetAttribute("Vyplnění"), out vyplněníČísla))
                                {
                                    throw new FormatException();
                                }

                                hodnotyNaPolíčkách[x, y] = hodnota;
                                vyplnění[x, y] = vyplněníČísla;
                            }
                            // Skip moves past the current Číslo, including any unexpected content
                            // inside it.
                            čtečka.Skip();
                        }
                    }
                    else if (čtečka.IsStartElement("Oblasti"))
                    {
                        čtečka.ReadStartElement();
                        while (čtečka.IsStartElement())
                        {
                            if (čtečka.IsStartElement("Oblast"))
                            {
                                List<XY> oblast = new List<XY>();
                                oblasti.Add(oblast);
                                čtečka.ReadStartElement();
                                while (čtečka.IsStartElement())
                                {
                                    if (čtečka.IsStartElement("XY"))
                                    {
                                        Int32 x, y;
                                        if (!Int32.TryParse(čtečka.GetAttribute("X"), out x) ||
                                            !Int32.TryParse(čtečka.GetAttribute("Y"), out y))
                                        {
                                            throw new FormatException();
                                        }

                                        oblast.Add(new XY(x, y));
                                    }
                                    čtečka.Skip();
                                }
                                // Every region must list exactly Velikost cells. For a 9 × 9 grid,
                                // that is nine XY elements.
                                if (oblast.Count != velikost)
                                    throw new FormatException();
                            }
                            čtečka.Skip();
                        }
                    }
                    // Moves past the end tag of Čísla or Oblasti, or past an unknown element, to
                    // the next child of Generátor.
                    čtečka.Skip();
                }

                // After the regions are counted, the Hra element must follow, with time values
                // that fit Int16 and Byte.
                if (oblasti.Count != velikost || 
                    hodnotyNaPolíčkách.Length != velikost * velikost ||
                    vyplnění.Length != velikost * velikost ||
                    !čtečka.ReadToFollowing("Hra") ||
                    !Int16.TryParse(čtečka.GetAttribute("Minuty"), out var minuty) ||
                    !Byte.TryParse(čtečka.GetAttribute("Sekundy"), out var sekundy))
                    throw new FormatException();

                // The constructor fills čísla from the Sudoku, and that is cleared so the saved
                // entries can replace it. The save therefore has to list every cell, because the
                // rest of the class looks up čísla for every coordinate.
                SudokuHra hra = new SudokuHra(new Sudoku(velikost, oblasti, hodnotyNaPolíčkách, vyplnění, diagonálně, tvar, obtížnost), barvy);
                hra.čísla.Clear();
                hra.místoUložení = místoUložení;
                hra.Minuty = minuty;
                hra.Sekundy = sekundy;

                čtečka.ReadStartElement();
                while (čtečka.IsStartElement())
                {
                    if (čtečka.IsStartElement("Políčko"))
                    {
                        Int32 x, y;
                        Int32? hodnota = default;
                        Vyplnění vyplněníPolíčka;
                        List<Int32> čísla = null;
                        if (!Int32.TryParse(čtečka.GetAttribute("X"), out x) ||
                                !Int32.TryParse(čtečka.GetAttribute("Y"), out y) ||
                                !Enum.TryParse(čtečka.GetAttribute("Vyplnění"), out vyplněníPolíčka))
                        {
                            throw new FormatException();
                        }
                        // Hodnota is optional here: an empty or unparsable value leaves the cell
                        // without a value instead of failing.
                        if (Int32.TryParse(čtečka.GetAttribute("Hodnota"), out var načtenáHodnota))
                            hodnota = načtenáHodnota;

                        // Only a Políčko with content carries candidates. Each child Číslo must be
                        // an integer, and other children are skipped.
                        if (!čtečka.IsEmptyElement)
                        {
                            čísla = new List<Int32>();
                            čtečka.ReadStartElement();
                            while (čtečka.IsStartElement())
                            {
                                if (čtečka.IsStartElement("Číslo"))
                                {
                                    if (!Int32.TryParse(čtečka.ReadElementString(), out var číslo))
                                        throw new FormatException();

                                    čísla.Add(číslo);
                                }
                                else
                                    čtečka.Skip();
                            }
                        }

                        XY xy = new XY(x, y);
                        // Dictionary.Add throws if the same coordinates appear twice in the save.
                        hra.čísla.Add(xy, new Číslo(hodnota, vyplněníPolíčka, čísla));
                        ((TextBlock)hra.políčka[xy].Child).Text = hodnota.ToString();
                        // Cells that were saved with candidates go back into candidate mode and
                        // show their list instead of the value.
                        if (čísla != null && čísla.Count > 0)
                        {
                            hra.kandidáti.Add(xy);
                            hra.ZobrazitKandidáty(xy);
                        }
                    }
                    // Moves past the current Políčko, or past any other element inside Hra.
                    čtečka.Skip();
                }

                return hra;
            }
        }

        /// <summary>
        /// Detaches the key handler from the main window. Without this call, the window keeps the
        /// control alive and keeps sending it key presses.
        /// </summary>
        public void Destruktor()
        {
            Application.Current.MainWindow.KeyDown -= StisknutíKlávesy;
        }

        /// <summary>
        /// Parameterless callbacks for the pause and time-change events.
        /// </summary>
        public delegate void PřiPauze();
        public delegate void PřiZměněČasu();
    }
}
