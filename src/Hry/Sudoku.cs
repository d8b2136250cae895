/*
 * Builds and holds one Sudoku puzzle: a square grid of numbers 1..velikost split into regions,
 * with a flag for each cell saying whether it is shown. A puzzle comes from one of three paths.
 * The first constructor takes ready arrays. The second either races one generating task per
 * processor, keeps the first complete solution and hides cells while single-candidate steps can
 * still recover them, or fetches a stored board by HTTP POST as a pipe-separated reply. Možné,
 * PočetMožných and Oblast are shared by generation and by the solvability test Jednoznačné, and
 * ObtížnostLimit turns a difficulty into bounds on the shown count. The remaining members read the
 * grid, draw it to the console with box characters chosen from Ohraničení, or post it back as
 * JSON.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Net;
using System.IO;
using System.Web;
using System.Linq;
using System.Text;
using Projekt.Třídy;
using static Projekt.Hry.SudokuVlastnosti;

namespace Projekt.Hry
{
    /// <summary>
    /// Sudoku logická (číselná) hra, kde máme políčka a je třeba do nich doplnit čísla
    /// mřížka Sudoku, čísla viditelná, vyplněná a možná
    /// </summary>
    public class Sudoku
    {
        #region Členské proměnné

        private Obtížnost? obtížnost;
        private bool diagonálně;
        private int velikost;
        private Tvar tvar;
        /// <summary>
        /// Each inner list is one region, the cells that must hold distinct numbers. Oblast returns
        /// a cell's index in this list, and both Ohraničení and the saved "oblast" value depend on
        /// that index.
        /// </summary>
        private List<List<XY>> oblasti;
        /// <summary>
        /// Indexed [x, y]. Once generated it holds the full solution, with 0 meaning no number yet.
        /// </summary>
        private int[,] čísla;
        /// <summary>
        /// Marks which cells of čísla are shown (Vyplněno). Hidden cells keep their number in
        /// čísla, so the solution is never lost by hiding.
        /// </summary>
        private Vyplnění[,] vyplnění;
        /// <summary>
        /// Used only on the constructor's thread. Each generating task gets its own Random seeded
        /// from this one.
        /// </summary>
        private Random náhoda = new Random();
        /// <summary>
        /// Guards the hand-over of a finished task's results against the cancellation after the race.
        /// </summary>
        private object zámekVýsledků = new object();

        // promněně pro generování hry
        private int? min;
        /// <summary>
        /// min and max bound the shown count allowed for the chosen difficulty, and null means no
        /// bound on that side (see KontrolaObtížnosti).
        /// </summary>
        private int? max;
        /// <summary>
        /// Shown count at which thinning stops early. It is set only when both min and max have
        /// values.
        /// </summary>
        private int? jednorázové;

        #endregion

        #region Konstruktor

        /// <summary>
        /// Inicializace pro načtení zvoleného sudoku z databáze
        /// </summary>
        /// <param name="velikost">velikost mřížky Sudoku</param>
        /// <param name="oblasti">pole, které určuje pro který index čísla v poli "čísla" a "vyplnění" je oblast jejich souřadnice v mřížce Sudoku</param>
        /// <param name="čísla">pole viditelných čísel</param>
        /// <param name="vyplnění">pole určující, která políčka jsou vyplněná a která ne</param>
        /// <param name="diagonálně">určuje, zda budou diagonální čáry vyplněny, unikátními čísly v této oblasti</param>
        /// <param name="tvar">určuje tvar mřížky Sudoku</param>
        /// <param name="obtížnost">obtížnost vypočtí, kolik políček má být vyplněna</param>
        public Sudoku(int velikost, List<List<XY>> oblasti, int[,] čísla, Vyplnění[,] vyplnění, bool diagonálně, Tvar tvar, Obtížnost obtížnost = SudokuVlastnosti.Obtížnost.Náhodná)
        {
            // Stores the arrays as given, without copying them or checking that their sizes match
            // velikost.
            this.velikost = velikost;
            this.oblasti = oblasti;
            this.čísla = čísla;
            this.vyplnění = vyplnění;
            this.diagonálně = diagonálně;
            this.tvar = tvar;
            this.obtížnost = obtížnost;
        }

        /// <summary>
        /// Inicializace Sudoku, dle zvolených vstupních parametrů
        /// </summary>
        /// <param name="obtížnost">obtížnost vypočtí, kolik políček má být vyplněna</param>
        /// <param name="diagonálně">určuje, zda budou diagonální čáry vyplněny, unikátními čísly v této oblasti</param>
        /// <param name="velikost">velikost mřížky Sudoku</param>
        /// <param name="tvar">určuje tvar mřížky Sudoku</param>
        /// <param name="zdroj">určuje zdroj pro vytvoření Sudoku</param>
        public Sudoku(Obtížnost obtížnost = SudokuVlastnosti.Obtížnost.Náhodná, bool diagonálně = false, int velikost = 9, Tvar tvar = Tvar.Pravidelný, Zdroj zdroj = Zdroj.Generátor)
        {
            this.obtížnost = obtížnost;
            this.diagonálně = diagonálně;
            this.velikost = velikost;
            this.tvar = tvar;
            // Generátor builds a new puzzle in place and Databáze fetches a stored one. Any other
            // value leaves the grid fields unset.
            switch (zdroj)
            {
                case Zdroj.Generátor: // generátor hry Sudoku
                    #region Oblasti

                    // Only regular grids get rectangular blocks here. Irregular layouts are grown
                    // inside each generating task instead.
                    if (this.tvar == Tvar.Pravidelný)
                {
                    XY rozměr = new XY();

                    // rozměr is block width (X) by block height (Y), and for every listed size the
                    // product equals velikost.
                    switch (this.velikost)
                    {
                        case 4:
                            rozměr = new XY(2, 2);
                            break;
                        case 6:
                            rozměr = new XY(2, 3);
                            break;
                        case 8:
                            rozměr = new XY(2, 4);
                            break;
                        case 9:
                            rozměr = new XY(3, 3);
                            break;
                        case 10:
                            rozměr = new XY(2, 5);
                            break;
                        case 12:
                            rozměr = new XY(3, 4);
                            break;
                        case 14:
                            rozměr = new XY(2, 7);
                            break;
                        case 15:
                            rozměr = new XY(3, 5);
                            break;
                        case 16:
                            rozměr = new XY(4, 4);
                            break;
                        default:
                            // Sizes without a block split fall back to irregular regions, so Tvar
                            // can differ from the requested value after construction.
                            this.tvar = Tvar.Nepravidelný;
                            break;
                    }

                    if (this.tvar == Tvar.Pravidelný)
                    {
                        oblasti = new List<List<XY>>();

                        // Builds (velikost / X) by (velikost / Y) blocks. For 6 with 2×3 that is 3
                        // columns of blocks by 2 rows, giving 6 blocks of 6 cells.
                        for (int x = 0; x < this.velikost / rozměr.X; x++)
                        {
                            for (int y = 0; y < this.velikost / rozměr.Y; y++)
                            {
                                List<XY> oblast = new List<XY>();

                                for (int i = 0; i < this.velikost; i++)
                                {
                                    // Cell i of a block sits at column i % X and row i / X inside
                                    // it. For 9 (3×3), i = 5 gives offset (2, 1), so block (1, 2)
                                    // places it at (5, 7).
                                    oblast.Add(new XY(x * rozměr.X + i % rozměr.X, y * rozměr.Y + i / rozměr.X));
                                }

                                oblasti.Add(oblast);
                            }
                        }
                    }
                }

                    #endregion

                // generování

                min = null;
                max = null;
                jednorázové = null;

                // určení toho, kdy se ukončí vypínání políček
                min = ObtížnostLimit(this.obtížnost.Value, this.velikost, false, true);
                max = ObtížnostLimit(this.obtížnost.Value, this.velikost, true, false);

                if (min.HasValue && max.HasValue)
                {
                    // The target is drawn from min..max inclusive. For Střední on 9×9 the bounds
                    // are 24 and 28, so thinning stops at a random count in that range. Without a
                    // min there is no target, and thinning runs until no cell can be removed.
                    jednorázové = náhoda.Next(min.Value, max.Value + 1);

                }

                // Each pass generates a fresh solution and thins it. The loop below repeats while
                // the final shown count lies outside min..max.
                do
                {
                        #region Generování

                        // One task per logical processor, all racing on the same problem. Only the
                        // first complete result is kept.
                        Task[] úkoly = new Task[Environment.ProcessorCount];
                        CancellationTokenSource informace = new CancellationTokenSource();
                CancellationToken token = informace.Token;
                        for (int i = 0; i < úkoly.Length; i++)
                        {
                            // Passing the token also keeps tasks that have not started yet from
                            // running at all. Each task gets its own generator, since Random is not
                            // thread-safe.
                            Random náhodaÚkolu = new Random(náhoda.Next());
                            úkoly[i] = Task.Factory.StartNew(() =>
                            {
                                VygenerovatŘešení(token, náhodaÚkolu);
                            }, token);
                        }

                        // Before Cancel is called, a task can only end normally by storing its
                        // grid under zámekVýsledků. Cancelling under the same lock means no later
                        // task can store after this point, so the thinning below reads one
                        // consistent set of fields.
                        Task.WaitAny(úkoly);
                        lock (zámekVýsledků)
                        {
                            informace.Cancel();
                        }

                    #endregion

                        #region Ubírání

                        // konec becomes true once the shown count reaches jednorázové, and that
                        // ends both loops.
                        bool konec = false;
                        bool ubráno;

                        do
                        {
                            // Each sweep collects every shown cell and tries each one once, in
                            // random order. Sweeps repeat while the last sweep managed to remove
                            // something.
                            ubráno = false;

                            List<XY> zkoumaná = new List<XY>();

                                // určí zkoumaná políčka

                                for (int x = 0; x < velikost; x++)
                                {
                                    for (int y = 0; y < velikost; y++)
                                    {
                                        if (vyplnění[x, y] == SudokuVlastnosti.Vyplnění.Vyplněno)
                                        {
                                            zkoumaná.Add(new XY(x, y));
                                        }
                                    }
                                }

                            // začne kontrolu
                            while (zkoumaná.Count != 0 && !konec)
                            {
                                XY vybrané = zkoumaná[náhoda.Next(0, zkoumaná.Count)];

                                // Hides the cell tentatively. The puzzle must still be solvable by
                                // single-candidate steps from the cells that remain shown.
                                vyplnění[vybrané.X, vybrané.Y] = SudokuVlastnosti.Vyplnění.Nevyplněno;

                                if (Jednoznačné())
                                {
                                    ubráno = true;

                                    if (jednorázové.HasValue)
                                    {
                                        // Counted after each successful removal. With a target of
                                        // 26, the sweep stops as soon as 26 cells remain shown.
                                        if (jednorázové.Value == PočetVyplněných())
                                        {
                                            konec = true;
                                        }
                                    }
                                }
                                else
                                {
                                    // Hiding this cell would break solvability, so it is shown
                                    // again. It is not retried in this sweep, but a later sweep
                                    // collects it again.
                                    vyplnění[vybrané.X, vybrané.Y] = SudokuVlastnosti.Vyplnění.Vyplněno;
                                }
                                
                                zkoumaná.Remove(vybrané);
                            }
                        }
                        while (ubráno && !konec);
                        #endregion
                    }
                    // provede celý cyklus dle kontroly, zda chtěná obtížnost odpovídá počtu vyplněných políček
                    while (KontrolaObtížnosti(min, max, PočetVyplněných(vyplnění)));
                break;
            // Asks a server for a stored puzzle matching size, shape, diagonal rule and
            // shown-count range.
            case Zdroj.Databáze: // komunikace s databází - volba hry

                    byte[] data;

                    // Bounds use nulové = false and absolutní = true, which gives a number for
                    // each of the five listed difficulties, so .Value is defined there. Náhodná
                    // asks for 1..velikost², VelmiLehká's max becomes velikost², and VelmiTěžká's
                    // min becomes 1.
                    data = Encoding.ASCII.GetBytes($"velikost={this.velikost}&pravidelne={((Tvar == Tvar.Pravidelný) ? 1 : 0)}&diagonalne={((Diagonálně) ? 1 : 0)}&vyplnenychMin={ObtížnostLimit(this.obtížnost.Value, this.velikost, false, false, true).Value}&vyplnenychMax={ObtížnostLimit(this.obtížnost.Value, this.velikost, true, false, true).Value}");

                    HttpWebRequest žádost = (HttpWebRequest)WebRequest.Create("http://www.puzzles.example/sudoku/vybrat.php");
                    žádost.Method = "POST";
                    žádost.ContentType = "application/x-www-form-urlencoded";
                    žádost.ContentLength = data.Length;

                    using (Stream proud = žádost.GetRequestStream())
                    {
                        proud.Write(data, 0, data.Length);
                    }

                    žádost.Timeout = 16000;

                    using (HttpWebResponse odpověď = (HttpWebResponse)žádost.GetResponse())
                    using (Stream proudOdpovědi = odpověď.GetResponseStream())

                    {
                        StreamReader čtečka = new StreamReader(proudOdpovědi);
                        string textŽádosti = čtečka.ReadToEnd();

                        // This exact reply means no stored puzzle matched, and it becomes
                        // SudokuNotFoundException.
                        if (textŽádosti == "zadne")
                        {
                            throw new SudokuNotFoundException();
                        }
                        else
                        {
                            // získá pole čísel a jejich vyplnění, pole oblastí řešené hry

                            this.čísla = new int[this.velikost, this.velikost];
                            this.vyplnění = new Vyplnění[this.velikost, this.velikost];
                            this.oblasti = new List<List<XY>>();

                            for (int i = 0; i < this.velikost; i++)
                            {
                                this.oblasti.Add(new List<XY>());
                            }

                            // The reply must hold exactly velikost² items separated by '|'. Any
                            // other count is rejected with InvalidDataException.
                            string[] položky = textŽádosti.Split('|');

                            if (položky.Length != this.velikost * this.velikost)
                            {
                                throw new InvalidDataException();
                            }

                            // x starts at -1 so the first increment gives (0, 0). x runs fastest,
                            // so items arrive row by row: on 4×4, item 4 lands at (0, 1) and item
                            // 5 at (1, 1).
                            int x = -1;
                            int y = 0;

                            foreach (string část in položky)
                            {
                                x++;

                                if (x == this.velikost)
                                {
                                    x = 0;
                                    y++;
                                }

                                // Each item is value, shown flag and region index, separated by
                                // '-'. Parts beyond the third are ignored.
                                string[] index = část.Split('-');

                                int hodnota;
                                int indexOblasti;

                                // The value may be 0..velikost and the region index 0..velikost-1.
                                // The shown flag is not validated: anything other than "1" counts
                                // as hidden.
                                if (index.Length < 3
                                    || !int.TryParse(index[0], out hodnota) || hodnota < 0 || hodnota > this.velikost
                                    || !int.TryParse(index[2], out indexOblasti) || indexOblasti < 0 || indexOblasti >= this.velikost)
                                {
                                    throw new InvalidDataException();
                                }

                                this.čísla[x, y] = hodnota;
                                this.vyplnění[x, y] = (index[1] == "1") ? SudokuVlastnosti.Vyplnění.Vyplněno : SudokuVlastnosti.Vyplnění.Nevyplněno;

                                // Regions are rebuilt from the per-cell indexes alone. Nothing
                                // checks that each region ends with velikost cells.
                                this.oblasti[indexOblasti].Add(new XY(x, y));
                            }
                        }
                    }

                break;
        }
        }

        #endregion

        #region Generování

        /// <summary>
        /// Vygeneruje řešení
        /// </summary>
        private void VygenerovatŘešení(CancellationToken token, Random náhoda)
        {
            // For regular grids the shared this.oblasti list is only read. Irregular grids build a
            // private region list below.
            List<List<XY>> oblasti = new List<List<XY>>();
            Vyplnění[,] vyplněníÚkolu = new Vyplnění[velikost, velikost];
            int[,] číslaÚkolu = new int[velikost, velikost];

            if (tvar == Tvar.Pravidelný)
            {
                oblasti = this.oblasti;
            }

            // pokud se nepovede, zopakovat
            bool zopakovat = true;

            // Counts fill attempts. Irregular layouts are drawn on attempt 0 and redrawn every
            // 100th attempt, so a layout that keeps dead-ending gets replaced.
            int pokusů = 0;

            while (zopakovat)
            {
                if (pokusů % 100 == 0 && tvar == Tvar.Nepravidelný)
                {
                    bool chyba;
                    do
                    {
                        chyba = false;
                        // Restart point for a whole layout. If any region gets stuck, all regions
                        // are discarded and grown again from scratch.
                        oblasti = new List<List<XY>>();
                        bool[,] použité = new bool[velikost, velikost];

                        // vytvoření oblastí
                        for (int i = 0; i < velikost; i++)
                        {
                            List<XY> nováOblast = new List<XY>();
                            // The region's seed is the first unused cell found by scanning y
                            // within each x, starting at (0, 0), so the scan goes column by
                            // column.
                            XY? start = null;

                            // začátek v levém horním rohu mřížky a první možné políčko
                            for (int x = 0; x < velikost; x++)
                            {
                                for (int y = 0; y < velikost; y++)
                                {
                                    if (použité[x, y] == false)
                                    {
                                        start = new XY(x, y);
                                        break;
                                    }
                                }
                                if (start != null)
                                {
                                    break;
                                }
                            }

                            // Each earlier region claimed exactly velikost cells, so with i <
                            // velikost an unused cell remains and start is always set here.
                            nováOblast.Add(start.Value);
                            použité[start.Value.X, start.Value.Y] = true;

                            // Grows the region one cell per step until it holds velikost cells. At
                            // step x the region holds exactly x cells, which is why výčetLimitu
                            // has length x.
                            for (int x = 1; x < velikost; x++)
                            {
                                bool sousedNalezen = false;

                                // výčet do 0 a poté odečítání pro uzamknutí již použitých políček
                                bool[] výčetLimitu = new bool[x];

                                // výčetLimitu marks which region cells were already tried as
                                // growth points in this step. The loop tries them in random order,
                                // without repeats, until one yields a neighbour.
                                while (výčetLimitu.Contains(false))
                                {
                                    // provede výpočet a nový výčet

                                    int[] otevřené = new int[výčetLimitu.Count(s => s == false)];

                                    int pozice = 0;
                                    for (int z = 0; z < x; z++)
                                    {
                                        if (výčetLimitu[z] == false)
                                        {
                                            otevřené[pozice++] = z;
                                        }
                                    }

                                    int vybraný = otevřené[náhoda.Next(0, otevřené.Length)];
                                    výčetLimitu[vybraný] = true;

                                    XY zkouménýSoused = nováOblast[vybraný];
                                    // Tracks which of the four directions were tried from this
                                    // growth cell, again picked in random order without repeats.
                                    bool[] výčetSměrů = new bool[4];


                                    // výčet do 0 a poté odečítání pro uzamknutí již použitých políček
                                    while (výčetSměrů.Contains(false))
                                    {
                                        // provede výpočet a nový výčet

                                        int[] otevřenéSměry = new int[výčetSměrů.Count(s => s == false)];

                                        int poziceSměru = 0;
                                        for (int z = 0; z < 4; z++)
                                        {
                                            if (výčetSměrů[z] == false)
                                            {
                                                otevřenéSměry[poziceSměru++] = z;
                                            }
                                        }

                                        int vybranýSměr = otevřenéSměry[náhoda.Next(0, otevřenéSměry.Length)];
                                        výčetSměrů[vybranýSměr] = true;

                                        // Direction index 0..3 is doubled before the cast to
                                        // XY.Směr. The bounds 0..velikost-1 confine the step to
                                        // the grid, and a null result is skipped as no cell.
                                        XY? soused = zkouménýSoused.Posun((XY.Směr)(vybranýSměr * 2), 1, 0, 0, velikost - 1, velikost - 1);

                                        if (soused != null)
                                        {
                                            // A neighbour joins only if it is neither in this
                                            // region nor already claimed by an earlier one.
                                            if (nováOblast.Contains(soused.Value) == false)
                                            {
                                                if (použité[soused.Value.X, soused.Value.Y] == false)
                                                {
                                                    nováOblast.Add(soused.Value);
                                                    použité[soused.Value.X, soused.Value.Y] = true;
                                                    sousedNalezen = true;
                                                    break;
                                                }
                                            }
                                        }
                                    }

                                    if (sousedNalezen)
                                    {
                                        break;
                                    }
                                }
                                // No cell of the region has a free neighbour, so the layout fails
                                // and the enclosing do-while starts it over.
                                if (sousedNalezen == false)
                                {
                                    chyba = true;
                                    break;
                                }
                            }

                            if (chyba)
                            {
                                break;
                            }
                            oblasti.Add(nováOblast);
                        }
                    }
                    while (chyba);
                }

                zopakovat = false;

                // vynuluje pole
                číslaÚkolu = new int[velikost, velikost];
                vyplněníÚkolu = new Vyplnění[velikost, velikost];

                for (int x = 0; x < velikost; x++)
                {
                    for (int y = 0; y < velikost; y++)
                    {
                        číslaÚkolu[x, y] = 0;
                        vyplněníÚkolu[x, y] = SudokuVlastnosti.Vyplnění.Nevyplněno;
                    }
                }

                // zruší v případě, že je žádáno ukončení, protože jiný proces již řešení vygeneroval
                if (token.IsCancellationRequested)
                {
                    return;
                }

                // hlavní proces, počínaní generování pole hry Sudoku
                while (!zopakovat && PočetVyplněných(vyplněníÚkolu) != velikost * velikost)
                {
                    // Bucket k holds empty cells with k + 1 candidates, so the first non-empty
                    // bucket holds the most constrained cells.
                    List<XY>[] zásobník = new List<XY>[velikost];

                    for (int i = 0; i < velikost; i++)
                    {
                        zásobník[i] = new List<XY>();
                    }

                    if (token.IsCancellationRequested)
                    {
                        return;
                    }

                    for (int x = 0; x < velikost; x++)
                    {
                        for (int y = 0; y < velikost; y++)
                        {
                            if (číslaÚkolu[x, y] == 0)
                            {
                                XY místo = new XY(x, y);

                                int počet = PočetMožných(místo, vyplněníÚkolu, číslaÚkolu, oblasti);

                                // A cell with no candidates cannot be completed, so the attempt
                                // restarts from an empty board.
                                if (počet == 0)
                                {
                                    zopakovat = true;
                                    break;
                                }
                                else
                                {
                                    zásobník[počet - 1].Add(místo);
                                }
                            }
                        }
                        if (zopakovat)
                        {
                            break;
                        }
                    }

                    if (token.IsCancellationRequested)
                    {
                        return;
                    }

                    // Stays true only if every bucket is empty, which the while condition rules
                    // out while cells remain empty.
                    zopakovat = true;

                    foreach (List<XY> přihrádka in zásobník)
                    {
                        if (přihrádka.Count != 0)
                        {
                            // Picks randomly among the cells with the fewest candidates, then a
                            // random candidate. On 9×9, a cell whose peers already use 1..7 gets 8
                            // or 9.
                            XY vybrat = přihrádka[náhoda.Next(0, přihrádka.Count)];

                            int[] možné = Možné(vybrat, vyplněníÚkolu, číslaÚkolu, oblasti);
                            číslaÚkolu[vybrat.X, vybrat.Y] = možné[náhoda.Next(0, možné.Length)];

                            vyplněníÚkolu[vybrat.X, vybrat.Y] = SudokuVlastnosti.Vyplnění.Vyplněno;

                            zopakovat = false;
                            break;
                        }
                    }
                }

                // Counts every attempt, including those that ended on a dead end, which drives the
                // layout redraw every 100 attempts.
                pokusů++;
            }

            // Results go to the fields only after a last cancellation check, under the same lock
            // as the cancellation, so no task writes once the board is being thinned. Until then
            // each task works on its own local arrays and region list.
            lock (zámekVýsledků)
            {
                if (token.IsCancellationRequested)
                {
                    return;
                }

                this.oblasti = oblasti;
                this.vyplnění = vyplněníÚkolu;
                this.čísla = číslaÚkolu;
            }
        }

        /// <summary>
        /// Kontroluje obtížnost dle počtu vyplněných políček a rozmezí ve specifikované obtížnosti
        /// </summary>
        /// <param name="min">minimální hodnota z normálu pomocí funkce ObtížnostLimit(Obtížnost o, int velikost, bool max)</param>
        /// <param name="max">maximální hodnota z normálu pomocí funkce ObtížnostLimit(Obtížnost o, int velikost)</param>
        /// <param name="počet">počet v této fázi vyplněných políček</param>
        private bool KontrolaObtížnosti(int? min, int? max, int počet)
        {
            // True means the count is out of range and generation must repeat, and a null bound is
            // ignored. With Střední on 9×9 (24..28), 30 shown gives true and 26 gives false.
            if ((min.HasValue && min.Value > počet) || (max.HasValue && max.Value < počet))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Vytvoří kopii objektu vyplnění v tomto objektu, dokud se daji dosazovat čísla, je hra řešitelná
        /// </summary>
        /// <returns>vrací zda-li je objekt dané hry jednoznačný</returns>
        private bool Jednoznačné()
        {
            // Works on a copy, so the real shown flags stay untouched. Each placed number excluded
            // its shown peers' values, so čísla holds a conflict-free full solution. A cell's true
            // number is therefore always among its candidates, and a single candidate means the
            // cell is forced.
            Vyplnění[,] vyplnění = (Vyplnění[,])this.vyplnění.Clone();

            while (PočetVyplněných(vyplnění) != velikost * velikost)
            {
                bool dosazeno = false;

                // One sweep reveals every cell that currently has exactly one candidate. Cells
                // revealed earlier in the same sweep already count for the cells checked after
                // them.
                for (int x = 0; x < velikost; x++)
                {
                    for (int y = 0; y < velikost; y++)
                    {
                        if (vyplnění[x, y] != SudokuVlastnosti.Vyplnění.Vyplněno)
                        {
                            if (PočetMožných(new XY(x, y), vyplnění, this.čísla, oblasti) == 1)
                            {
                                vyplnění[x, y] = SudokuVlastnosti.Vyplnění.Vyplněno;
                                dosazeno = true;
                            }
                        }
                    }
                }

                // A sweep that reveals nothing means single-candidate steps are stuck, so the
                // puzzle counts as not solvable this way.
                if (dosazeno == false)
                {
                    return false;
                }
            }

            // Reached once every cell is revealed, and at once if nothing was hidden.
            return true;
        }

        /// <summary>
        /// Zjistí čísla, která lze dosadit do políčka podle jeho řádku, sloupce, oblasti a případně diagonál
        /// </summary>
        /// <returns>vrací pole čísel, která lze do políčka dosadit</returns>
        private int[] Možné(XY políčko, Vyplnění[,] vyplnění, int[,] čísla, List<List<XY>> oblasti)
        {
            List<int> využitá = new List<int>();

            // The cell must belong to some region. For a cell in none, Oblast returns -1, and the
            // list indexer throws.
            List<XY> oblast = oblasti[Oblast(políčko, oblasti)];

            for (int y = 0; y < velikost; y++)
            {
                for (int x = 0; x < velikost; x++)
                {
                    if (x != políčko.X || y != políčko.Y)
                    {
                        if (vyplnění[x, y] == SudokuVlastnosti.Vyplnění.Vyplněno)
                        {
                            // Peers are cells in the same column, row or region. With diagonálně
                            // they also include the main diagonal when the target is on it, and
                            // the anti-diagonal (x = velikost − y − 1) when the target is on that
                            // one. Only shown cells with a non-zero number count.
                            if (x == políčko.X || y == políčko.Y || oblast.Contains(new XY(x, y)) || (this.diagonálně && ((x == y && políčko.X == políčko.Y) || (x == velikost - y - 1 && políčko.X == velikost - políčko.Y - 1))))
                            {
                                if (čísla[x, y] != 0)
                                {
                                    if (využitá.Contains(čísla[x, y]) == false)
                                    {
                                        využitá.Add(čísla[x, y]);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // využitá holds distinct values in 1..velikost, so this size is never negative. On
            // 4×4, peers showing 1, 2 and 2 give využitá {1, 2} and the result [3, 4], in
            // ascending order.
            int velikostMožných = velikost - využitá.Count;
            int[] možné = new int[velikostMožných];

            int poz = 0;

            for (int i = 1; i <= velikost; i++)
            {
                if (využitá.Contains(i) == false)
                {
                    možné[poz++] = i;
                }
            }

            return možné;
        }

        /// <summary>
        /// Použije funkci "Možné" a uzpůsobí ji k vrácení velikosti pole možných čísel k zadanému objektu ve Sudoku poli
        /// </summary>
        /// <returns>vrací počet čísel, která lze do políčka dosadit</returns>
        private int PočetMožných(XY políčko, Vyplnění[,] vyplnění, int[,] čísla, List<List<XY>> oblasti)
        {
            return Možné(políčko, vyplnění, čísla, oblasti).Length;
        }

        /// <summary>
        /// Spočítá vyplněná políčka v daném poli
        /// </summary>
        /// <param name="vyplnění">pole stavů</param>
        /// <returns>vrací celkový počet políček, která jsou označena jako vyplněná</returns>
        private int PočetVyplněných(Vyplnění[,] vyplnění)
        {
            int počet = 0;

            // Counts over every cell of the two-dimensional array.
            foreach (Vyplnění s in vyplnění)
            {
                if (s == SudokuVlastnosti.Vyplnění.Vyplněno)
                {
                    počet++;
                }
            }

            return počet;
        }

        /// <summary>
        /// Zjistí oblast, hledá shodu ve všech oblastech k zadanému objektu XY dle parametrů dodané funkci
        /// </summary>
        /// <param name="políčko">souřadnice políčka</param>
        /// <param name="oblasti">pole čísel prvků v oblasti</param>
        /// <returns>vrací index v zadaném poli prvků oblasti</returns>
        private int Oblast(XY políčko, List<List<XY>> oblasti)
        {
            // The first region that contains the cell wins. The method gives -1 when no region
            // contains it, and that value is also what saving writes for such a cell.
            for (int i = 0; i < oblasti.Count; i++)
            {
                if (oblasti[i].Contains(políčko))
                {
                    return i;
                }
            }
            return -1;
        }

        #region Potřebné funkce programu

        /// <summary>
        /// Na vstup jsou dodané parametry, tyto parametry jsou spojeny ve vzorci, který vypočte jaký je potřebný minimální i maximální množství vyplněných Sudoku polí
        /// </summary>
        /// <param name="obtížnost">vyplněný objekt Obtížnost v konstruktoru</param>
        /// <param name="velikost">velikost pole</param>
        /// <param name="max">zda se jedná o minimální (false) a maximální (true)</param>
        /// <param name="nulové">zda se mají vracet null hodnoty pokud požadujeme vyplnění všech okýnek</param>
        /// <param name="absolutní">zda vracet v případě null absolutní max (pokud je nulové == false) i min a nulové je false</param>
        /// <returns>vrací minimální nebo maximální počet vyplněných políček, případně null</returns>
        public static int? ObtížnostLimit(Obtížnost obtížnost, int velikost, bool max, bool nulové = true, bool absolutní = false)
        {
            // The base count grows with size: for 9×9 it is 81 × 1.9 × 0.147 ≈ 22.62. Each level
            // multiplies it by a pair of factors, flooring the minimum and rounding the maximum
            // up.
            double obtížnostZákladní = (velikost * velikost) * ((0.1 * velikost) + 1) * 0.147;

            switch (obtížnost)
            {
                // VelmiLehká on 9×9 has min floor(1.3 × 22.62) = 29. Its max is ceil(1.4 × 22.62)
                // = 32, or none with nulové, or 81 with absolutní.
                case SudokuVlastnosti.Obtížnost.VelmiLehká:
                    if (max == false)
                    {
                        return (int)Math.Floor(1.3 * obtížnostZákladní);
                    }
                    if (nulové)
                    {
                        return null;
                    }
                    if (absolutní)
                    {
                        return velikost * velikost;
                    }
                    return (int)Math.Ceiling(1.4 * obtížnostZákladní);
                // Lehká on 9×9 gives 27..30. nulové and absolutní have no effect on this level.
                case SudokuVlastnosti.Obtížnost.Lehká:
                    if (max == false)
                    {
                        return (int)Math.Floor(1.2 * obtížnostZákladní);
                    }
                    return (int)Math.Ceiling(1.3 * obtížnostZákladní);
                // Střední on 9×9 gives floor(24.89) = 24 and ceil(27.15) = 28.
                case SudokuVlastnosti.Obtížnost.Střední:
                    if (max == false)
                    {
                        return (int)Math.Floor(1.1 * obtížnostZákladní);
                    }
                    return (int)Math.Ceiling(1.2 * obtížnostZákladní);
                // Těžká on 9×9 gives 22..25.
                case SudokuVlastnosti.Obtížnost.Těžká:
                    if (max == false)
                    {
                        return (int)Math.Floor(obtížnostZákladní);
                    }
                    return (int)Math.Ceiling(1.1 * obtížnostZákladní);
                // VelmiTěžká has max 23 on 9×9. Its min is none with nulové, 1 with absolutní, and
                // otherwise floor(0.9 × 22.62) = 20.
                case SudokuVlastnosti.Obtížnost.VelmiTěžká:
                    if (max)
                    {
                        return (int)Math.Ceiling(obtížnostZákladní);
                    }
                    if (nulové)
                    {
                        return null;
                    }
                    if (absolutní)
                    {
                        return 1;
                    }
                    return (int)Math.Floor(0.9 * obtížnostZákladní);
                // Náhodná gives no bounds with nulové. Otherwise min is 1, and max is velikost²
                // with absolutní or 32 on 9×9 without it.
                case SudokuVlastnosti.Obtížnost.Náhodná:
                    if (nulové)
                    {
                        return null;
                    }
                    if (max && absolutní)
                    {
                        return velikost * velikost;
                    }
                    if (max)
                    {
                        return (int)(Math.Ceiling(1.4 * obtížnostZákladní));
                    }
                    return 1;
            }
            // Any enum value other than the five listed gives no bound.
            return null;
        }

        #endregion

        #endregion

        #region Přístupové vlastnosti

        /// <summary>
        /// Vrací počet vyplněných políček této hry
        /// </summary>
        public int PočetVyplněných()
        {
            return PočetVyplněných(vyplnění);
        }

        /// <summary>
        /// Přečte číslo a stav vyplnění zadaného políčka
        /// </summary>
        /// <param name="políčko">vybrané políčko</param>
        public Číslo Přečti(XY políčko)
        {
            // Returns the stored number even when the cell is hidden. The third Číslo argument is
            // always null here.
            return new Číslo(čísla[políčko.X, políčko.Y], vyplnění[políčko.X, políčko.Y], null);
        }

        /// <summary>
        /// Vrací obtížnost Sudoku
        /// </summary>
        public Obtížnost? Obtížnost
        {
            get { return obtížnost; }
        }

        /// <summary>
        /// Zjišťuje, zda jsou vyplněny diagonální čáry
        /// </summary>
        public bool Diagonálně
        {
            get { return diagonálně; }
        }

        /// <summary>
        /// Vrací velikost Sudoku pole
        /// </summary>
        public int Velikost
        {
            get { return velikost; }
        }

        /// <summary>
        /// Zjišťuje tvar Sudoku pole
        /// </summary>
        public Tvar Tvar
        {
            get { return this.tvar; }
        }

        /// <summary>
        /// Vrací počet číslic, odpovídá velikosti
        /// </summary>
        public int PočetČíslic
        {
            get { return velikost; }
        }

        /// <summary>
        /// Předá informaci o ohraničení daného políčka
        /// </summary>
        /// <param name="políčko">vybrané políčko</param>
        /// <returns>vrací pravda nepravda pole pro každou hranu</returns>
        public bool[] Ohraničení(XY políčko)
        {
            // Flags are left, up, right, down (neighbours at X−1, Y−1, X+1, Y+1). A flag is true
            // when that neighbour is not in the cell's region, which covers every grid edge
            // because off-grid cells belong to no region. A cell in no region gets four false
            // flags.
            foreach (List<XY> oblast in oblasti)
            {
                if (oblast.Contains(políčko))
                {
                    return new bool[] { !oblast.Contains(new XY(políčko.X - 1, políčko.Y)), !oblast.Contains(new XY(políčko.X, políčko.Y - 1)), !oblast.Contains(new XY(políčko.X + 1, políčko.Y)), !oblast.Contains(new XY(políčko.X, políčko.Y + 1)) };
                }
            }

            return new bool[4];
        }

        /// <summary>
        /// Pole kde jsou uloženy oblasti.
        /// </summary>
        public List<List<XY>> Oblasti
        {
            get { return oblasti; }
        }

        /// <summary>
        /// Pole kde jsou uložena čísla.
        /// </summary>
        public int[,] Čísla
        {
            get { return čísla; }
        }

        /// <summary>
        /// Pole kde se mapují stavy vyplnění daného pole
        /// </summary>
        public Vyplnění[,] Vyplnění
        {
            get { return vyplnění; }
        }

        #endregion

        #region Práce s danou hrou

        /// <summary>
        /// Vypíše objekt do konsole - volitelné zda jsou čísla vypsány, či nikoliv a zda "svítí" všechna pole, či pouze neodkrytá
        /// </summary>
        public void Konzole(bool řešení = false, bool čísla = true)
        {
            // Prints velikost + 1 border lines with one cell row between each pair. řešení shows
            // hidden numbers too, and čísla = false prints only the outlines.
            for (int i = 0; i <= velikost; i++)
            {
                KonzoleOhraničení(i);

                if (i != velikost)
                {
                    KonzoleŘádek(i, řešení, čísla);
                }
            }
        }

        /// <summary>
        /// Vypíše jeden řádek podle daného parametru y
        /// </summary>
        private void KonzoleŘádek(int y, bool řešení, bool čísla)
        {
            // Each cell takes three characters (the number right-aligned in two, then a space)
            // plus one separator. The separator is a bar where the right neighbour is in another
            // region.
            string vypisovaný = "│";

            for (int x = 0; x < velikost; x++)
            {
                Číslo číslo = (čísla) ? Přečti(new XY(x, y)) : default(Číslo);

                if (čísla)
                {
                    if (číslo.Vyplnění == SudokuVlastnosti.Vyplnění.Vyplněno || řešení)
                    {
                        // Numbers below 10 get a leading space so one- and two-digit values line
                        // up. A null value adds nothing.
                        if (číslo.Hodnota < 10 && číslo.Hodnota != null)
                        {
                            vypisovaný += " ";
                        }

                        vypisovaný += číslo.Hodnota;
                        vypisovaný += " ";
                    }
                    else
                    {
                        vypisovaný += "   ";
                    }
                }
                else
                {
                    vypisovaný += "   ";
                }

                if (Ohraničení(new XY(x, y))[2])
                {
                    vypisovaný += "│";
                }
                else
                {
                    vypisovaný += " ";
                }
            }

            Console.WriteLine(vypisovaný);
        }

        /// <summary>
        /// Vypíše ohraničení podle daného parametru y
        /// </summary>
        private void KonzoleOhraničení(int y)
        {
            // On the top and bottom lines, the character before each cell x > 0 becomes ┬ or ┴
            // where a region wall meets the edge. That wall is read from the left flag of the
            // adjoining cell.
            string vypisovaný = "";

            // pokud je y roven 0 nebo velikosti, tedy spodnímu nebo hornímu okraji, vypíše odpovídající script
            if (y == 0)
            {
                vypisovaný += '┌';
                for (int x = 0; x < velikost; x++)
                {
                    if (x != 0)
                    {
                        if (Ohraničení(new XY(x, y))[0])
                        {
                            vypisovaný += '┬';
                        }
                        else
                        {
                            vypisovaný += '─';
                        }
                    }
                    vypisovaný += "───";
                }
                vypisovaný += '┐';
            }
            else if (y == velikost)
            {
                vypisovaný += '└';

                for (int x = 0; x < velikost; x++)
                {
                    if (x != 0)
                    {
                        if (Ohraničení(new XY(x, y - 1))[0])
                        {
                            vypisovaný += '┴';
                        }
                        else
                        {
                            vypisovaný += '─';
                        }
                    }
                    vypisovaný += "───";
                }
                vypisovaný += '┘';
            }
            else // všechny vnitřní ohraničení
            {
                // Interior line y sits between rows y − 1 and y. Its first character depends on
                // whether cell (0, y) has a wall above it.
                if (Ohraničení(new XY(0, y))[1])
                {
                    vypisovaný += "├";
                }
                else
                {
                    vypisovaný += '│';
                }

                for (int x = 0; x < velikost; x++)
                {
                    bool[] ohraničeníPolíčka = Ohraničení(new XY(x, y));

                    if (x != 0)
                    {
                        // The junction before cell x comes from the left and top walls of cell (x,
                        // y) and the right and bottom walls of cell (x − 1, y − 1). On a regular
                        // 9×9 grid at (3, 3) all four are walls, giving ┼. Combinations not listed
                        // below print a space.
                        bool[] ohraničeníVlevoNahoře = Ohraničení(new XY(x - 1, y - 1));

                        if (ohraničeníPolíčka[0] == true && ohraničeníPolíčka[1] == true && ohraničeníVlevoNahoře[2] == true && ohraničeníVlevoNahoře[3] == true)
                        {
                            vypisovaný += '┼';
                        }
                        else if (ohraničeníPolíčka[0] == false && ohraničeníPolíčka[1] == true && ohraničeníVlevoNahoře[2] == false && ohraničeníVlevoNahoře[3] == true)
                        {
                            vypisovaný += '─';
                        }
                        else if (ohraničeníPolíčka[0] == true && ohraničeníPolíčka[1] == false && ohraničeníVlevoNahoře[2] == true && ohraničeníVlevoNahoře[3] == false)
                        {
                            vypisovaný += '│';
                        }
                        else if (ohraničeníPolíčka[0] == true && ohraničeníPolíčka[1] == true && ohraničeníVlevoNahoře[2] == false && ohraničeníVlevoNahoře[3] == false)
                        {
                            vypisovaný += '┌';
                        }
                        else if (ohraničeníPolíčka[0] == true && ohraničeníPolíčka[1] == false && ohraničeníVlevoNahoře[2] == false && ohraničeníVlevoNahoře[3] == true)
                        {
                            vypisovaný += '┐';
                        }
                        else if (ohraničeníPolíčka[0] == false && ohraničeníPolíčka[1] == true && ohraničeníVlevoNahoře[2] == true && ohraničeníVlevoNahoře[3] == false)
                        {
                            vypisovaný += '└';
                        }
                        else if (ohraničeníPolíčka[0] == false && ohraničeníPolíčka[1] == false && ohraničeníVlevoNahoře[2] == true && ohraničeníVlevoNahoře[3] == true)
                        {
                            vypisovaný += '┘';
                        }
                        else if (ohraničeníPolíčka[0] == true && ohraničeníPolíčka[1] == true && ohraničeníVlevoNahoře[2] == false && ohraničeníVlevoNahoře[3] == true)
                        {
                            vypisovaný += '┬';
                        }
                        else if (ohraničeníPolíčka[0] == true && ohraničeníPolíčka[1] == false && ohraničeníVlevoNahoře[2] == true && ohraničeníVlevoNahoře[3] == true)
                        {
                            vypisovaný += '┤';
                        }
                        else if (ohraničeníPolíčka[0] == true && ohraničeníPolíčka[1] == true && ohraničeníVlevoNahoře[2] == true && ohraničeníVlevoNahoře[3] == false)
                        {
                            vypisovaný += '├';
                        }
                        else if (ohraničeníPolíčka[0] == false && ohraničeníPolíčka[1] == true && ohraničeníVlevoNahoře[2] == true && ohraničeníVlevoNahoře[3] == true)
                        {
                            vypisovaný += '┴';
                        }
                        else
                        {
                            vypisovaný += ' ';
                        }
                    }

                    // A wall above the cell draws a three-character dash run, otherwise three
                    // blanks.
                    if (ohraničeníPolíčka[1])
                    {
                        vypisovaný += "───";
                    }
                    else
                    {
                        vypisovaný += "   ";
                    }
                }
                // The closing character depends on whether the last cell of row y has a wall above
                // it.
                if (Ohraničení(new XY(velikost - 1, y))[1])
                {
                    vypisovaný += '┤';
                }
                else
                {
                    vypisovaný += '│';
                }
            }

            Console.WriteLine(vypisovaný);
        }

        /// <summary>
        /// Uloží hru do databáze
        /// </summary>
        /// <returns>vrací stav uložení, při nenavázání spojení DBStavy.ChybaSpojení</returns>
        public DBStavy UložitDoDB()
        {
            // Builds JSON by hand: size, diagonal and regular flags as 0/1, and the shown count.
            // "cisla" holds velikost arrays indexed by x, each with velikost objects for y = 0
            // upward carrying the number, region index and shown flag.
            string data = "{\"velikost\":" + velikost + ",\"diagonalne\":" + (diagonálně ? 1 : 0) + ",\"pravidelne\":" + (tvar == Tvar.Pravidelný ? 1 : 0) + ",\"vyplnenych\":" + PočetVyplněných() + ",\"cisla\":[";

            for (int x = 0; x < velikost; x++)
            {
                data += "[";

                for (int y = 0; y < velikost; y++)
                {
                    data += "{\"cislo\":" + čísla[x, y] + ",\"oblast\":" + Oblast(new XY(x, y), oblasti) + ",\"vyplneno\":" + ((vyplnění[x, y] == SudokuVlastnosti.Vyplnění.Vyplněno) ? 1 : 0) + "}";

                    if (y != (velikost - 1))
                    {
                        data += ",";
                    }
                }

                data += "]";

                if (x != (velikost - 1))
                {
                    data += ",";
                }
            }

            data += "]}";

            // The JSON is URL-encoded into a single form field named data.
            byte[] bytes = Encoding.ASCII.GetBytes("data=" + HttpUtility.UrlEncode(data));

            // Any exception while creating, sending or reading the request maps to ChybaSpojení.
            // The JSON is built before this block, so errors there are not caught.
            try
            {
                HttpWebRequest žádost = (HttpWebRequest)WebRequest.Create("http://www.puzzles.example/sudoku/pridat.php");
                žádost.Method = "POST";
                žádost.ContentType = "application/x-www-form-urlencoded";
                žádost.ContentLength = bytes.Length;

                using (Stream stream = žádost.GetRequestStream())
                {
                    stream.Write(bytes, 0, bytes.Length);
                }

                žádost.Timeout = 16000;

                using (HttpWebResponse odpověď = (HttpWebResponse)žádost.GetResponse())
                using (Stream proudOdpovědi = odpověď.GetResponseStream())
                {
                    StreamReader reader = new StreamReader(proudOdpovědi);
                    string text = reader.ReadToEnd();

                    // Reply text is matched exactly, so any other text, including surrounding
                    // whitespace, gives NeznámáChyba.
                    switch (text)
                    {
                        case "ok":
                            return DBStavy.Ok;
                        case "error":
                            return DBStavy.ChybaDat;
                        default:
                            return DBStavy.NeznámáChyba;
                    }

                }
            }
            catch
            {
                return DBStavy.ChybaSpojení;
            }
        }

        #endregion
    }
}
