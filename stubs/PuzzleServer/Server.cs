// Zástupce (stand-in) webových serverů, na které program volá a které tu nejsou k mání:
// databáze her (sudoku/pridat.php, sudoku/vybrat.php) a seznam verzí pro kontrolu aktualizací.
// Poslouchá jen na 127.0.0.1; program k němu vede nastavení proxy, adresy v kódu zůstávají.
// Hry drží v paměti, na GET vrací soubor té cesty ze složky z příkazové řádky.
// Spuštění: PuzzleServer.exe <port> <složka>
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Web;
using System.Web.Script.Serialization;

namespace PuzzleServer
{
    public static class Server
    {
        private class Hra
        {
            public int Velikost;
            public bool Pravidelně;
            public bool Diagonálně;
            public int Vyplněných;
            /// <summary>
            /// Odpověď vybrat.php: položky hodnota-vyplněno-oblast po řádcích, oddělené '|'
            /// </summary>
            public string Položky;
        }

        private static readonly List<Hra> hry = new List<Hra>();
        private static readonly Random náhoda = new Random();

        public static void Main(string[] args)
        {
            Console.WriteLine("Poslouchá na 127.0.0.1:" + Spustit(int.Parse(args[0]), args[1]));
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>
        /// Začne přijímat spojení na pozadí a vrátí port (port 0 vybere volný)
        /// </summary>
        public static int Spustit(int port, string složka)
        {
            TcpListener posluchač = new TcpListener(IPAddress.Loopback, port);
            posluchač.Start();

            new Thread(() =>
            {
                while (true)
                {
                    TcpClient klient = posluchač.AcceptTcpClient();
                    ThreadPool.QueueUserWorkItem(_ => Obsloužit(klient, složka));
                }
            }) { IsBackground = true }.Start();

            return ((IPEndPoint)posluchač.LocalEndpoint).Port;
        }

        private static void Obsloužit(TcpClient klient, string složka)
        {
            using (klient)
            using (NetworkStream proud = klient.GetStream())
            {
                // Hlavička až po prázdný řádek; cílem je přes proxy celá adresa, jinak jen cesta.
                StringBuilder hlavička = new StringBuilder();
                while (!hlavička.ToString().EndsWith("\r\n\r\n"))
                {
                    int znak = proud.ReadByte();
                    if (znak < 0)
                        return;
                    hlavička.Append((char)znak);
                }

                string[] řádky = hlavička.ToString().Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
                string[] požadavek = řádky[0].Split(' ');
                Dictionary<string, string> pole = řádky.Skip(1).Select(ř => ř.Split(new[] { ':' }, 2))
                    .ToDictionary(p => p[0].Trim().ToLowerInvariant(), p => p[1].Trim());

                if (pole.TryGetValue("expect", out string očekává) && očekává.ToLowerInvariant() == "100-continue")
                    Zapsat(proud, Encoding.ASCII.GetBytes("HTTP/1.1 100 Continue\r\n\r\n"));

                byte[] tělo = new byte[pole.TryGetValue("content-length", out string délka) ? int.Parse(délka) : 0];
                for (int přečteno = 0; přečteno < tělo.Length; )
                {
                    int kolik = proud.Read(tělo, přečteno, tělo.Length - přečteno);
                    if (kolik == 0)
                        return;
                    přečteno += kolik;
                }

                Uri adresa = new Uri(požadavek[1].StartsWith("/") ? "http://localhost" + požadavek[1] : požadavek[1]);
                string cesta = Uri.UnescapeDataString(adresa.AbsolutePath);
                string stav = "200 OK";
                byte[] odpověď;

                try
                {
                    NameValueCollection formulář = HttpUtility.ParseQueryString(Encoding.ASCII.GetString(tělo));
                    string soubor = Path.Combine(složka, cesta.TrimStart('/'));

                    if (požadavek[0] == "POST" && cesta == "/sudoku/pridat.php")
                        odpověď = Encoding.UTF8.GetBytes(Přidat(formulář["data"]));
                    else if (požadavek[0] == "POST" && cesta == "/sudoku/vybrat.php")
                        odpověď = Encoding.UTF8.GetBytes(Vybrat(formulář));
                    else if (požadavek[0] == "GET" && File.Exists(soubor))
                        odpověď = File.ReadAllBytes(soubor);
                    else
                    {
                        stav = "404 Not Found";
                        odpověď = Encoding.UTF8.GetBytes(stav);
                    }
                }
                catch (Exception chyba)
                {
                    stav = "500 Internal Server Error";
                    odpověď = Encoding.UTF8.GetBytes(chyba.Message);
                }

                Zapsat(proud, Encoding.ASCII.GetBytes("HTTP/1.1 " + stav + "\r\nContent-Type: text/plain; charset=utf-8\r\nContent-Length: "
                    + odpověď.Length + "\r\nConnection: close\r\n\r\n"));
                Zapsat(proud, odpověď);
            }
        }

        private static void Zapsat(NetworkStream proud, byte[] data)
        {
            proud.Write(data, 0, data.Length);
        }

        /// <summary>
        /// Zkontroluje a uloží hru z JSON; sloupce (x) obsahují políčka shora dolů (y)
        /// </summary>
        private static string Přidat(string data)
        {
            try
            {
                IDictionary<string, object> hra = (IDictionary<string, object>)new JavaScriptSerializer().DeserializeObject(data);
                int velikost = Convert.ToInt32(hra["velikost"]);
                IList sloupce = (IList)hra["cisla"];
                string[] položky = new string[velikost * velikost];
                int[] vOblasti = new int[velikost];
                int vyplněných = 0;

                if (sloupce.Count != velikost)
                    return "error";

                for (int x = 0; x < velikost; x++)
                {
                    IList sloupec = (IList)sloupce[x];
                    if (sloupec.Count != velikost)
                        return "error";

                    for (int y = 0; y < velikost; y++)
                    {
                        IDictionary<string, object> políčko = (IDictionary<string, object>)sloupec[y];
                        int číslo = Convert.ToInt32(políčko["cislo"]);
                        int oblast = Convert.ToInt32(políčko["oblast"]);
                        int vyplněno = Convert.ToInt32(políčko["vyplneno"]);

                        if (číslo < 1 || číslo > velikost || oblast < 0 || oblast >= velikost || vyplněno < 0 || vyplněno > 1)
                            return "error";

                        vOblasti[oblast]++;
                        vyplněných += vyplněno;
                        položky[y * velikost + x] = číslo + "-" + vyplněno + "-" + oblast;
                    }
                }

                if (vyplněných != Convert.ToInt32(hra["vyplnenych"]) || vOblasti.Any(počet => počet != velikost))
                    return "error";

                lock (hry)
                {
                    hry.Add(new Hra
                    {
                        Velikost = velikost,
                        Pravidelně = Convert.ToInt32(hra["pravidelne"]) == 1,
                        Diagonálně = Convert.ToInt32(hra["diagonalne"]) == 1,
                        Vyplněných = vyplněných,
                        Položky = string.Join("|", položky)
                    });
                }
                return "ok";
            }
            catch (Exception)
            {
                // chybějící klíč, jiný typ nebo neplatný JSON
                return "error";
            }
        }

        /// <summary>
        /// Vrátí náhodnou uloženou hru dané velikosti, tvaru a diagonál s počtem vyplněných v rozmezí, jinak "zadne"
        /// </summary>
        private static string Vybrat(NameValueCollection formulář)
        {
            int velikost = int.Parse(formulář["velikost"]);
            bool pravidelně = formulář["pravidelne"] == "1";
            bool diagonálně = formulář["diagonalne"] == "1";
            int min = int.Parse(formulář["vyplnenychMin"]);
            int max = int.Parse(formulář["vyplnenychMax"]);

            lock (hry)
            {
                List<Hra> vhodné = hry.Where(h => h.Velikost == velikost && h.Pravidelně == pravidelně && h.Diagonálně == diagonálně
                    && h.Vyplněných >= min && h.Vyplněných <= max).ToList();

                return vhodné.Count == 0 ? "zadne" : vhodné[náhoda.Next(vhodné.Count)].Položky;
            }
        }
    }
}
