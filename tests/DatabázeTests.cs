/*
 * Checks that games saved to the database can be loaded back, and that update checking reads a
 * version list. Both go over HTTP to an in-process PuzzleServer on a loopback port. ServerFixture
 * starts the server once for the "Server" collection, and each test class constructor points
 * WebRequest.DefaultWebProxy at it before any request is made. ChybyDatabáze later swaps that
 * process-wide proxy for a dead port, so the collection disables parallel runs and every
 * constructor sets the proxy again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Projekt.Hry;
using Projekt.Třídy;
using Xunit;
using static Projekt.Hry.SudokuVlastnosti;

namespace Projekt.Tests
{
    /// <summary>
    /// Zástupný server ze stubs/PuzzleServer v procesu testů; program k němu vede proxy
    /// </summary>
    public class ServerFixture
    {
        /// <summary>
        /// The "N" format gives 32 hex digits without dashes, so each fixture gets its own empty
        /// folder. The server answers a GET by reading the file at the request path under this
        /// folder.
        /// </summary>
        public string Složka { get; } = Path.Combine(Path.GetTempPath(), "PuzzleServer" + Guid.NewGuid().ToString("N"));
        public int Port { get; }

        public ServerFixture()
        {
            Directory.CreateDirectory(Path.Combine(Složka, "app_versions"));
            // Port 0 lets the operating system choose a free port, and Spustit returns the port
            // actually bound, so later code must use Port rather than a fixed number.
            Port = PuzzleServer.Server.Spustit(0, Složka);
        }

        public void PřesServer()
        {
            // With this proxy, requests from WebRequest go to the local listener with the full
            // absolute address in the request line. The server turns that address back into a
            // path, so the hosts in the program's addresses are never resolved.
            WebRequest.DefaultWebProxy = new WebProxy("127.0.0.1", Port);
        }
    }

    /// <summary>
    /// Nastavení proxy je společné celému procesu, proto tyto testy neběží souběžně
    /// </summary>
    [CollectionDefinition("Server", DisableParallelization = true)]
    public class ServerCollection : ICollectionFixture<ServerFixture>
    {
    }

    [Collection("Server")]
    public class DatabázeTests
    {
        private readonly ServerFixture server;

        public DatabázeTests(ServerFixture server)
        {
            this.server = server;
            // xUnit creates a new instance for every test, so this runs before each one. It undoes
            // the dead-port proxy that ChybyDatabáze leaves behind.
            server.PřesServer();
        }

        private static HashSet<XY> OblastPolíčka(Sudoku sudoku, int x, int y)
        {
            // Single throws when the cell is in no region or in several, so the comparison also
            // checks that regions do not overlap. A set makes the order of cells inside a region
            // irrelevant.
            return new HashSet<XY>(sudoku.Oblasti.Single(oblast => oblast.Contains(new XY(x, y))));
        }

        [Fact]
        public void UloženáHraSeNačteZDatabáze()
        {
            Sudoku uložené = new Sudoku(Obtížnost.Lehká, false, 9, Tvar.Pravidelný, Zdroj.Generátor);

            Assert.Equal(DBStavy.Ok, uložené.UložitDoDB());

            // The server picks at random among saved games with the same size, shape, diagonal
            // flag and filled-cell range. The equality checks below therefore rely on this being
            // the only 9×9 regular non-diagonal game ever accepted in the shared fixture.
            Sudoku načtené = new Sudoku(Obtížnost.Lehká, false, 9, Tvar.Pravidelný, Zdroj.Databáze);

            Assert.Equal(uložené.Čísla, načtené.Čísla);
            Assert.Equal(uložené.Vyplnění, načtené.Vyplnění);
            for (int x = 0; x < 9; x++)
                for (int y = 0; y < 9; y++)
                    Assert.True(OblastPolíčka(uložené, x, y).SetEquals(OblastPolíčka(načtené, x, y)));
        }

        [Fact]
        public void ChybyDatabáze()
        {
            // No 7×7 irregular diagonal game is ever saved, so the server answers "zadne", which
            // is expected to surface as SudokuNotFoundException.
            Assert.Throws<SudokuNotFoundException>(() => new Sudoku(Obtížnost.Náhodná, true, 7, Tvar.Nepravidelný, Zdroj.Databáze));

            // políčko (3,3) nepatří do žádné oblasti, server takovou hru odmítne
            List<List<XY>> oblasti = SudokuTests.Bloky2x2();
            // Block 3 of Bloky2x2 holds (2,2), (3,2), (2,3) and (3,3). Without (3,3) it has three
            // cells instead of four, and the server rejects any game whose region counts differ
            // from the size.
            oblasti[3].Remove(new XY(3, 3));
            int[,] čísla = { { 1, 3, 2, 4 }, { 2, 4, 1, 3 }, { 3, 1, 4, 2 }, { 4, 2, 3, 1 } };
            Sudoku neúplné = new Sudoku(4, oblasti, čísla, new Vyplnění[4, 4], false, Tvar.Pravidelný);

            Assert.Equal(DBStavy.ChybaDat, neúplné.UložitDoDB());

            // proxy na port, kde nikdo neposlouchá
            TcpListener volný = new TcpListener(IPAddress.Loopback, 0);
            // Binding to port 0 and stopping at once yields a port with no listener, so the
            // connection through the proxy is refused.
            volný.Start();
            int port = ((IPEndPoint)volný.LocalEndpoint).Port;
            volný.Stop();
            WebRequest.DefaultWebProxy = new WebProxy("127.0.0.1", port);

            Assert.Equal(DBStavy.ChybaSpojení, neúplné.UložitDoDB());
            // Loading does not map the failure to a DBStavy value the way saving does, so the
            // WebException reaches the caller.
            Assert.Throws<WebException>(() => new Sudoku(Obtížnost.Náhodná, false, 4, Tvar.Pravidelný, Zdroj.Databáze));
        }
    }

    [Collection("Server")]
    public class AktualizaceTests
    {
        /// <summary>
        /// Cesta seznamu verzí z HlavníOkno, přes HTTP, které zástupce obslouží
        /// </summary>
        private const string Adresa = "http://updates.example/app_versions/program_SVLogik.xml";

        private readonly ServerFixture server;

        public AktualizaceTests(ServerFixture server)
        {
            this.server = server;
            server.PřesServer();
        }

        private void Seznam(string programy)
        {
            // Each call overwrites the whole list, so every Seznam in a test replaces the entries
            // from the previous one.
            File.WriteAllText(Path.Combine(server.Složka, "app_versions", "program_SVLogik.xml"), "<Programs>" + programy + "</Programs>");
        }

        [Fact]
        public void NovějšíVerzeSAdresou()
        {
            Seznam("<Program Name=\"Jiný\" v1=\"9\" v2=\"0\" v3=\"0\" url=\"http://jiny.example/\" />"
                + "<Program Name=\"SVLogik\" v1=\"1\" v2=\"0\" v3=\"10\" url=\"http://download.example/sudoku\" />");
            // The installed version is 1.0.9 and the list offers 1.0.10; the components are
            // compared as numbers, so 10 beats 9. The "Jiný" entry, though higher at 9.0.0, is
            // ignored because its name differs.
            Program program = new Program("SVLogik", new byte[] { 1, 0, 9 }, Adresa);

            Assert.True(program.ExistujeNováVerze());
            Assert.Equal(new byte[] { 1, 0, 10 }, program.NováVerze);
            Assert.Equal("http://download.example/sudoku", program.UrlNovéVerze);
        }

        [Fact]
        public void StejnáStaršíBezAdresyNeboChybějícíVerze()
        {
            Seznam("<Program Name=\"SVLogik\" v1=\"1\" v2=\"2\" v3=\"0\" url=\"http://download.example/sudoku\" />");
            Assert.False(new Program("SVLogik", new byte[] { 1, 2, 0 }, Adresa).ExistujeNováVerze());
            // An installed 1.10.0 is newer than the listed 1.2.0 (10 > 2 in the second component),
            // so no update is reported.
            Assert.False(new Program("SVLogik", new byte[] { 1, 10, 0 }, Adresa).ExistujeNováVerze());

            Seznam("<Program Name=\"SVLogik\" v1=\"2\" v2=\"0\" v3=\"0\" />");
            Program program = new Program("SVLogik", new byte[] { 1, 0, 0 }, Adresa);
            Assert.False(program.ExistujeNováVerze());
            // The listed 2.0.0 is newer than 1.0.0, but the entry has no url attribute, so no
            // update is reported and NováVerze stays null.
            Assert.Null(program.NováVerze);

            Seznam("<Program Name=\"Jiný\" v1=\"2\" v2=\"0\" v3=\"0\" url=\"http://jiny.example/\" />");
            // With no entry named SVLogik, the check ends in FormatException rather than returning
            // false.
            Assert.Throws<FormatException>(() => new Program("SVLogik", new byte[] { 1, 0, 0 }, Adresa).ExistujeNováVerze());
        }
    }
}
