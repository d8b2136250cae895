/*
 * Loads interface translations from ".lang" files in the lang folder under the main window's data
 * folder and serves them by text id. Načíst parses one file, keeps only the required ids from
 * ověřeníTextů plus the language name and code, and builds a Jazyk whose StavTextů says whether
 * all required ids were found. ZkusitNačíst wraps Načíst and turns any exception into false.
 * DoplnitTexty fills gaps by loading the other language files and copying missing texts into this
 * instance. Unknown ids read as "???", which is also how missing texts are detected.
 */
using Projekt.Okna;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

namespace Projekt.Třídy
{

    public class Jazyk
    {

        public static string Složka
        {
            get
            {
                return "lang";
            }
        }

        /// <summary>
        /// Lists the "*.lang" files in the language folder on each access. A missing folder makes
        /// GetFiles throw, because only Načíst checks for the folder first.
        /// </summary>
        public static FileInfo[] Seznam
        {
            get
            {
                DirectoryInfo složkaSJazyky = new DirectoryInfo(HlavníOkno.SložkaSDaty + @"\" + Složka);
                return složkaSJazyky.GetFiles("*.lang");
            }
        }

        private string jméno;
        public string Jméno
        {
            get
            {
                return jméno;
            }
        }

        private string kód;
        public string Kód
        {
            get
            {
                return kód;
            }
        }

        /// <summary>
        /// Maps text id to translated text. Only ids from ověřeníTextů are stored, so its count can
        /// be compared with that array to judge completeness.
        /// </summary>
        private Dictionary<string, string> texty;

        private StavTextů stavTextů;
        public StavTextů StavTextů
        {
            get
            {
                return stavTextů;
            }
        }

        /// <summary>
        /// Required text ids. Keys in a file that are not listed here are ignored on load, and
        /// DoplnitTexty tries to fill each listed id that is absent.
        /// </summary>
        private static string[] ověřeníTextů = new string[] {
            "mainMenu.game",
            "mainMenu.game.new",
            "mainMenu.game.restart",
            "mainMenu.game.pause",
            "mainMenu.game.continue",
            "mainMenu.game.check",
            "mainMenu.game.showSolution",
            "mainMenu.game.hideSolution",
            "mainMenu.game.solve",
            "mainMenu.game.save",
            "mainMenu.game.saveAs",
            "mainMenu.game.load",
            "mainMenu.game.print",
            "mainMenu.game.exit",
            "mainMenu.settings",
            "mainMenu.help",
            "mainMenu.help.help",
            "mainMenu.help.aboutProgram",
            "mainMenu.help.checkForUpdates",
            "game.pause",
            "game.loading",
            "solvedDialog.title",
            "solvedDialog.text",
            "controls.newGame",
            "controls.restart",
            "controls.pause",
            "controls.continue",
            "controls.check",
            "controls.solution",
            "controls.exit",
            "newGame.title",
            "newGame.difficulty",
            "newGame.difficulty.random",
            "newGame.difficulty.veryEasy",
            "newGame.difficulty.easy",
            "newGame.difficulty.medium",
            "newGame.difficulty.hard",
            "newGame.difficulty.veryHard",
            "newGame.size",
            "newGame.shape",
            "newGame.shape.regular",
            "newGame.shape.irregular",
            "newGame.diagonally",
            "newGame.source",
            "newGame.source.database",
            "newGame.source.generator",
            "newGame.source.warningDialog.title",
            "newGame.source.warningDialog.text",
            "newGame.done",
            "newGame.close",
            "sudokuNotFoundDialog.title",
            "sudokuNotFoundDialog.text",
            "sudokuWebException.title",
            "sudokuWebException.text",
            "restartDialog.title",
            "restartDialog.text",
            "solution.title",
            "saveFileDialog.title",
            "saveFileDialog.filter",
            "openFileDialog.title",
            "openFileDialog.filter",
            "print.title",
            "print.printer",
            "print.copies",
            "print.layout",
            "print.layout.portrait",
            "print.layout.landscape",
            "print.margins",
            "print.margins.default",
            "print.margins.none",
            "print.margins.minimal",
            "print.margins.custom",
            "print.customMargins",
            "print.color",
            "print.color.color",
            "print.color.blackAndWhite",
            "print.gameToPrint",
            "print.gameToPrint.newGame",
            "print.gameToPrint.currentGame",
            "print.gameToPrint.solvedGame",
            "print.includeSolution",
            "print.print",
            "print.close",
            "settings.title",
            "settings.interface",
            "settings.interface.language",
            "settings.interface.language.warningDialog.title",
            "settings.interface.language.warningDialog.text",
            "settings.interface.pauseOnDeactive",
            "settings.interface.askBeforeExit",
            "settings.interface.checkForUpdates",
            "settings.colors",
            "settings.colors.scheme",
            "settings.colors.scheme.default",
            "settings.colors.scheme.custom",
            "settings.colors.cell",
            "settings.colors.border",
            "settings.colors.selection",
            "settings.colors.prefilled",
            "settings.colors.unchecked",
            "settings.colors.correctly",
            "settings.colors.incorrectly",
            "settings.save",
            "settings.close",
            "help.title",
            "help.text",
            "help.close",
            "aboutProgram.title",
            "aboutProgram.authors",
            "aboutProgram.translation",
            "aboutProgram.translation.sk",
            "aboutProgram.graphics",
            "aboutProgram.graphics.iconSet",
            "aboutProgram.graphics.other",
            "aboutProgram.close",
            "updateDialog.found.title",
            "updateDialog.found.text",
            "updateDialog.notFound.title",
            "updateDialog.notFound.text",
            "updateDialog.webException.title",
            "updateDialog.webException.text",
            "beforeExitDialog.title",
            "beforeExitDialog.text",
            "exceptions.incorrectFileFormat"
        };

        /// <summary>
        /// Completeness is judged by count alone. Načíst stores only listed ids, each at most once,
        /// so fewer entries than required ids means at least one is missing.
        /// </summary>
        private Jazyk(string jméno, string kód, Dictionary<string, string> texty)
        {
            this.jméno = jméno;
            this.kód = kód;
            this.texty = texty;
            if (this.texty.Count < ověřeníTextů.Length)
            {
                stavTextů = StavTextů.Neúplné;
            }
            else
            {
                stavTextů = StavTextů.Úplné;
            }
        }

        public String this[String index]
        {
            get
            {
                return ZískatText(index);
            }
        }

        /// <summary>
        /// Returns "???" for an id with no entry, so a translation whose text is literally "???"
        /// cannot be told apart from a missing one.
        /// </summary>
        public String ZískatText(String id)
        {
            String text;
            if (!texty.TryGetValue(id, out text))
            {
                text = "???";
            }
            return text;
        }

        /// <summary>
        /// Fills missing texts in place, first from the language whose declared code equals kód,
        /// then from any other loaded language. It returns at once if nothing is missing, and a
        /// state of DoplněnéNeúplné is rescanned on the next call.
        /// </summary>
        public void DoplnitTexty(string kód = "en")
        {
            if (stavTextů == StavTextů.Úplné || stavTextů == StavTextů.DoplněnéÚplné)
            {
                return;
            }

            Dictionary<string, Jazyk> doplnění = new Dictionary<string, Jazyk>();
            Jazyk požadovanýJazyk = null;
            foreach(FileInfo fileInfo in Seznam)
            {
                // This language's own file is skipped by a file name built from its declared code,
                // so the file must be named after that code to be skipped.
                if (fileInfo.Name == this.kód + ".lang")
                {
                    continue;
                }

                Jazyk načítanýJazyk;
                // The code passed to Načíst is the file name without its extension, and
                // files that fail to load are skipped. Entries are keyed by the code declared
                // inside the file, so two files declaring the same language.code make Add throw.
                if (ZkusitNačíst(Path.GetFileNameWithoutExtension(fileInfo.Name), out načítanýJazyk))
                {
                    doplnění.Add(načítanýJazyk.kód, načítanýJazyk);
                }
            }

            // The preferred language is removed from doplnění so the fallback loop does not
            // consult it again. If it failed to load, only the other languages are used.
            if (doplnění.TryGetValue(kód, out požadovanýJazyk))
            {
                doplnění.Remove(kód);
            }

            foreach(String id in ověřeníTextů)
            {
                // Ids already present are skipped, which also keeps texty.Add below from throwing
                // on a duplicate key.
                if (ZískatText(id) != "???")
                {
                    continue;
                }
                
                if (požadovanýJazyk != null && (požadovanýJazyk[id] != "???"))
                {
                    texty.Add(id, požadovanýJazyk[id]);
                }
                else
                {
                    // Takes the text from the first other language that has it, in dictionary
                    // enumeration order, so the source language can differ per id.
                    foreach(KeyValuePair<string, Jazyk> keyValuePair in doplnění)
                    {
                        if (keyValuePair.Value[id] != "???")
                        {
                            texty.Add(id, keyValuePair.Value[id]);
                            break;
                        }
                    }
                }
            }

            // An id that no file provides leaves the state DoplněnéNeúplné; otherwise it becomes
            // DoplněnéÚplné.
            if (texty.Count < ověřeníTextů.Length)
            {
                stavTextů = StavTextů.DoplněnéNeúplné;
            }
            else
            {
                stavTextů = StavTextů.DoplněnéÚplné;
            }
        }

        /// <summary>
        /// Parses the file named kód plus ".lang". It throws DirectoryNotFoundException or
        /// FileNotFoundException when the folder or file is missing, and InvalidDataException when
        /// no line matches or the name or code is blank.
        /// </summary>
        public static Jazyk Načíst(string kód)
        {
            if (!Directory.Exists(HlavníOkno.SložkaSDaty + @"\" + Složka))
            {
                throw new DirectoryNotFoundException("Directory with languages not found.");
            }
            if (!File.Exists(HlavníOkno.SložkaSDaty + @"\" + Složka + @"\" + kód + ".lang"))
            {
                throw new FileNotFoundException("Language file not found.");
            }

            string obsahSouboru = File.ReadAllText(HlavníOkno.SložkaSDaty + @"\" + Složka + @"\" + kód + ".lang");
            // Each matching line is "key = value". The key runs up to the first '=' with the
            // whitespace before it dropped, and the value loses leading spaces or tabs and
            // trailing whitespace, including a CR. For example, "game.pause = Pauza " gives key
            // "game.pause" and value "Pauza". Lines without '=' are ignored.
            MatchCollection matches = Regex.Matches(obsahSouboru, @"^\s*?(.+?)\s*?=[ \t]*(.*?)\s*?$", RegexOptions.Multiline);
            if (matches.Count < 1)
            {
                throw new InvalidDataException("Language file has an incorrect format.");
            }

            var texty = new Dictionary<string, string>();
            string jméno = string.Empty;
            string kódJazyka = string.Empty;
            foreach (Match match in matches)
            {
                string klíč = match.Groups[1].Value;
                string hodnota = match.Groups[2].Value;
                switch (klíč)
                {
                    case "language.name": jméno = hodnota; continue;
                    case "language.code": kódJazyka = hodnota; continue;
                }
                // A listed id repeated in one file makes Add throw, so loading that file fails.
                if (Array.Exists(ověřeníTextů, element => { return element == klíč; }))
                {
                    // Turns each two-character backslash-n into a real line break, so "a\nb" in a
                    // file becomes two lines.
                    hodnota = Regex.Replace(hodnota, @"\\n", "\n");
                    texty.Add(klíč, hodnota);
                }
            }

            // language.name and language.code are required but kept out of texty. When either is
            // repeated, the later value wins.
            if (string.IsNullOrWhiteSpace(jméno) || string.IsNullOrWhiteSpace(kódJazyka))
            {
                throw new InvalidDataException("Language file has an incorrect format.");
            }

            return new Jazyk(jméno, kódJazyka, texty);
        }

        /// <summary>
        /// Gives false and a null jazyk whatever Načíst threw, so callers cannot tell a missing
        /// file from a malformed one.
        /// </summary>
        public static bool ZkusitNačíst(string kód, out Jazyk jazyk)
        {
            try
            {
                jazyk = Načíst(kód);
                return true;
            }
            catch (Exception)
            {
                jazyk = null;
                return false;
            }
        }

    }

}
