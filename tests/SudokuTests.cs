/*
 * Tests for Sudoku generation: valid solutions, filled-cell counts by difficulty, connected
 * irregular regions, diagonals, ObtížnostLimit bounds and console drawing. OvěřitŘešení and
 * Bloky2x2 are shared helpers that DatabázeTests also uses. Čísla is indexed [x, y], with x as the
 * column and y as the row.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Projekt.Hry;
using Projekt.Třídy;
using Xunit;
using static Projekt.Hry.SudokuVlastnosti;

namespace Projekt.Tests
{
    public class SudokuTests
    {
        /// <summary>
        /// Každý řádek, sloupec a oblast obsahuje čísla 1..n právě jednou
        /// </summary>
        internal static void OvěřitŘešení(Sudoku sudoku)
        {
            int n = sudoku.Velikost;
            IEnumerable<int> všechna = Enumerable.Range(1, n);

            for (int i = 0; i < n; i++)
            {
                // Row i: x varies while y stays i. Sorting lets the comparison with 1..n ignore
                // order, so any missing or repeated number fails.
                Assert.Equal(všechna, Enumerable.Range(0, n).Select(x => sudoku.Čísla[x, i]).OrderBy(c => c));
                Assert.Equal(všechna, Enumerable.Range(0, n).Select(y => sudoku.Čísla[i, y]).OrderBy(c => c));
            }

            // Exactly n regions of n cells each are needed for a partition. The check below only
            // proves that each region holds 1..n.
            Assert.Equal(n, sudoku.Oblasti.Count);
            foreach (List<XY> oblast in sudoku.Oblasti)
            {
                Assert.Equal(všechna, oblast.Select(xy => sudoku.Čísla[xy.X, xy.Y]).OrderBy(c => c));
            }
        }

        /// <summary>
        /// Čtyři oblasti 2×2 mřížky 4×4
        /// </summary>
        internal static List<List<XY>> Bloky2x2()
        {
            // x comes from the low bits of i and j, and y from the high bits. For example, i=1,
            // j=2 gives x = 2+0 = 2 and y = 0+1 = 1, so block 1 covers columns 2–3 of rows 0–1.
            // The blocks run left to right, then top to bottom.
            return Enumerable.Range(0, 4).Select(i => Enumerable.Range(0, 4).Select(j => new XY(i % 2 * 2 + j % 2, i / 2 * 2 + j / 2)).ToList()).ToList();
        }

        [Fact]
        public void GenerátorDáPlatnéŘešeníAPočetVyplněnýchDleObtížnosti()
        {
            Sudoku sudoku = new Sudoku(Obtížnost.Lehká, false, 9, Tvar.Pravidelný, Zdroj.Generátor);

            OvěřitŘešení(sudoku);
            // In a regular 9×9 grid, every region spans exactly three columns.
            Assert.All(sudoku.Oblasti, oblast => Assert.Equal(3, oblast.Max(xy => xy.X) - oblast.Min(xy => xy.X) + 1));
            // ObtížnostLimit returns int?, so Value is needed. For Lehká on 9×9, false gives the
            // lower bound and true gives the upper one.
            Assert.InRange(sudoku.PočetVyplněných(), Sudoku.ObtížnostLimit(Obtížnost.Lehká, 9, false).Value,
                Sudoku.ObtížnostLimit(Obtížnost.Lehká, 9, true).Value);
        }

        [Fact]
        public void NepravidelnéOblastiJsouSouvisléAVelikostBezBlokůNaNěPřejde()
        {
            // A 5×5 grid cannot be split into rectangular blocks larger than one row or column, so
            // a regular shape is requested but the test expects the Tvar to become Nepravidelný.
            Sudoku bezBloků = new Sudoku(Obtížnost.Náhodná, false, 5, Tvar.Pravidelný);
            Sudoku nepravidelné = new Sudoku(Obtížnost.Náhodná, false, 6, Tvar.Nepravidelný);

            Assert.Equal(Tvar.Nepravidelný, bezBloků.Tvar);
            foreach (Sudoku sudoku in new[] { bezBloků, nepravidelné })
            {
                OvěřitŘešení(sudoku);
                foreach (List<XY> oblast in sudoku.Oblasti)
                {
                    // The distinct count equal to the size means no cell is listed twice in a
                    // region.
                    Assert.Equal(sudoku.Velikost, oblast.Distinct().Count());

                    // projde oblast od prvního políčka přes sousedy
                    HashSet<XY> dosažené = new HashSet<XY> { oblast[0] };
                    Queue<XY> fronta = new Queue<XY>(dosažené);
                    while (fronta.Count > 0)
                    {
                        XY xy = fronta.Dequeue();
                        // A Manhattan distance of 1 means an orthogonal neighbour. HashSet.Add
                        // returns false for cells already reached, so each cell is queued at most
                        // once.
                        foreach (XY soused in oblast.Where(o => Math.Abs(o.X - xy.X) + Math.Abs(o.Y - xy.Y) == 1 && dosažené.Add(o)))
                            fronta.Enqueue(soused);
                    }
                    // Reaching every cell from the first one proves the region is connected.
                    Assert.Equal(oblast.Count, dosažené.Count);
                }
            }
        }

        [Fact]
        public void DiagonályMajíRůznáČísla()
        {
            Sudoku sudoku = new Sudoku(Obtížnost.Náhodná, true, 9, Tvar.Pravidelný);

            OvěřitŘešení(sudoku);
            Assert.Equal(9, Enumerable.Range(0, 9).Select(i => sudoku.Čísla[i, i]).Distinct().Count());
            // Cells (i, 8−i) form the anti-diagonal, running from the top right to the bottom
            // left.
            Assert.Equal(9, Enumerable.Range(0, 9).Select(i => sudoku.Čísla[i, 8 - i]).Distinct().Count());
        }

        [Fact]
        public void ObtížnostLimitOtevřenéKonce()
        {
            Assert.Equal(22, Sudoku.ObtížnostLimit(Obtížnost.Těžká, 9, false));
            Assert.Equal(25, Sudoku.ObtížnostLimit(Obtížnost.Těžká, 9, true));

            // With the default arguments, an open end of the range (the top for VelmiLehká, the
            // bottom for VelmiTěžká, both for Náhodná) gives null.
            Assert.Null(Sudoku.ObtížnostLimit(Obtížnost.VelmiLehká, 9, true));
            // With the fifth argument true, an open end becomes the grid's extreme: 81 at the top,
            // 1 at the bottom.
            Assert.Equal(81, Sudoku.ObtížnostLimit(Obtížnost.VelmiLehká, 9, true, false, true));
            // Passing false as the fourth argument turns the open upper end for VelmiLehká into 32
            // instead of null.
            Assert.Equal(32, Sudoku.ObtížnostLimit(Obtížnost.VelmiLehká, 9, true, false));

            Assert.Null(Sudoku.ObtížnostLimit(Obtížnost.VelmiTěžká, 9, false));
            Assert.Equal(1, Sudoku.ObtížnostLimit(Obtížnost.VelmiTěžká, 9, false, false, true));

            Assert.Null(Sudoku.ObtížnostLimit(Obtížnost.Náhodná, 9, true));
            Assert.Equal(1, Sudoku.ObtížnostLimit(Obtížnost.Náhodná, 9, false, false, true));
            Assert.Equal(81, Sudoku.ObtížnostLimit(Obtížnost.Náhodná, 9, true, false, true));
        }

        [Fact]
        public void KonzoleVypíšeOhraničeníOblastíAČísla()
        {
            int[,] čísla = new int[4, 4];
            int[] řádky = { 1, 2, 3, 4, 3, 4, 1, 2, 2, 1, 4, 3, 4, 3, 2, 1 };
            Vyplnění[,] vyplnění = new Vyplnění[4, 4];

            // The list is row by row: i=5 gives x=1, y=1 and the value 4. Filled marks go only to
            // (0,0) and (3,3), both holding 1.
            for (int i = 0; i < 16; i++)
                čísla[i % 4, i / 4] = řádky[i];
            vyplnění[0, 0] = vyplnění[3, 3] = Vyplnění.Vyplněno;

            Sudoku sudoku = new Sudoku(4, Bloky2x2(), čísla, vyplnění, false, Tvar.Pravidelný);

            Assert.Equal(new[] {
                "┌───────┬───────┐",
                "│ 1     │       │",
                "│       │       │",
                "│       │       │",
                "├───────┼───────┤",
                "│       │       │",
                "│       │       │",
                "│       │     1 │",
                "└───────┴───────┘" }, Vypsat(() => sudoku.Konzole()));

            Assert.Equal("│ 1   2 │ 3   4 │", Vypsat(() => sudoku.Konzole(true))[1]);
            Assert.Equal("│ 4   3 │ 2   1 │", Vypsat(() => sudoku.Konzole(true))[7]);
        }

        private static string[] Vypsat(Action akce)
        {
            TextWriter původní = Console.Out;
            StringWriter výstup = new StringWriter();
            // Console.Out is process-wide, so the finally block restores it even when the action
            // throws.
            Console.SetOut(výstup);
            try
            {
                akce();
            }
            finally
            {
                Console.SetOut(původní);
            }
            // Trimming '\r' after splitting on '\n' handles both newline styles, and dropping
            // empty strings removes the piece after the final newline.
            return výstup.ToString().Split('\n').Select(ř => ř.TrimEnd('\r')).Where(ř => ř.Length > 0).ToArray();
        }
    }
}
