/*
 * Runs the main window of a sudoku game. On startup it loads settings and the language, builds a
 * 9×9 randomly generated puzzle, and wires up pause-on-deactivate, the exit prompt and an optional
 * update check. A new game is built on a BackgroundWorker while a grey overlay shows loading text
 * and the controls are disabled; when the worker finishes, the SudokuHra control in the `hra`
 * panel is swapped for the new one. Secondary dialogs are prepared by NastavOkno, which records
 * them in otevřenéOkno so the handlers for their confirm buttons can cast the open dialog back to
 * its type. Games are saved and loaded as .sav files in a saves folder next to the executable, and
 * failures are shown by ZpracovatVýjimku as a warning box.
 */
using Projekt.Hry;
using Projekt.Nastavení;
using Projekt.Okna;
using Projekt.Třídy;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Projekt.Okna
{
  public partial class HlavníOkno : Window
  {
    /// <summary>
    /// Current version {1, 0, 0} plus the feed location that ExistujeNováVerze reads; NováVerze and
    /// UrlNovéVerze are read from this object after a check.
    /// </summary>
    private Program program = new Program("SVLogik", new byte[]{ 1, 0, 0 },
      "https://updates.example/app_versions/program_SVLogik.xml");
    private Jazyk jazyk;
    /// <summary>
    /// Dialog currently shown through NastavOkno, reset to null when it closes;
    /// ZpracováníOknaNováHra and ZpracováníOknaNastavení cast it, so they work only while their own
    /// dialog is the open one.
    /// </summary>
    private Window otevřenéOkno;
    /// <summary>
    /// Non-null exactly while the solution window opened by Řešení is shown.
    /// </summary>
    private Řešení oknoŘešení;
    private SudokuHra sudoku;
    private Projekt.Nastavení.Nastavení nastavení;
    /// <summary>
    /// True while a puzzle is being built in the background; NováHra returns early so a second
    /// generation cannot start.
    /// </summary>
    private bool generování = false;
    /// <summary>
    /// Pause request that arrived while the game was over (including during generation); it is
    /// applied to the next game when generation completes, then cleared.
    /// </summary>
    private bool požadujePauzu = false;
    /// <summary>
    /// Prevents overlapping update checks; reset in the worker's completion handler.
    /// </summary>
    private bool kontrolaAktualizací = false;

    /// <summary>
    /// Paths index the Jazyk property with a text key, so they resolve through DataContext = this;
    /// they are fields so Pauza and Řešení can switch between the paired texts.
    /// </summary>
    private Binding textPauza = new Binding { Path = new PropertyPath("Jazyk[controls.pause]") };
    private Binding textPokračovat = new Binding { Path = new PropertyPath("Jazyk[controls.continue]") };
    private Binding textHraPauza = new Binding { Path = new PropertyPath("Jazyk[game.pause]") };
    private Binding textNačítání = new Binding { Path = new PropertyPath("Jazyk[game.loading]") };
    private Binding textMenuZobrazitŘešení = new Binding { Path = new PropertyPath("Jazyk[mainMenu.game.showSolution]") };
    private Binding textMenuSkrýtŘešení = new Binding { Path = new PropertyPath("Jazyk[mainMenu.game.hideSolution]") };
    private Binding textMenuPauza = new Binding { Path = new PropertyPath("Jazyk[mainMenu.game.pause]") };
    private Binding textMenuPokračovat = new Binding { Path = new PropertyPath("Jazyk[mainMenu.game.continue]") };

    /// <summary>
    /// Icons for the pause menu item, loaded from relative URIs.
    /// </summary>
    private BitmapImage obrázekPauza = new BitmapImage(new Uri("Obrázky/Pauza.png", UriKind.Relative));
    private BitmapImage obrázekPokračovat = new BitmapImage(new Uri("Obrázky/Pokračovat.png", UriKind.Relative));

    public static string SložkaSDaty
    {
      // Trailing backslash lets callers append a file name directly.
      get { return Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + "\\"; }
    }

    public static string SložkaSeSavy
    {
      // Folder for .sav files; each file operation below creates it if it is missing.
      get { return Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + "\\saves\\"; }
    }

    public Jazyk Jazyk
    {
      get { return jazyk; }
    }

    /// <summary>
    /// Always assign games through this property: it calls Destruktor on the old game and
    /// subscribes the timer and pause events of the new one.
    /// </summary>
    private SudokuHra Sudoku
    {
      get { return sudoku; }

      set
      {
        if (sudoku != null)
          sudoku.Destruktor();

        sudoku = value;

        if (sudoku != null)
        {
          sudoku.ČasZměněn += delegate
          {
            // Seconds are padded to two digits, so 3 minutes 5 seconds shows as "3:05".
            časomíra.Text = (sudoku.Minuty).ToString() + ":" + ((sudoku.Sekundy).ToString("00"));
          };

          // Lets pause changes raised by the game reach this window's handler.
          sudoku.PauzaVyvolána += Pauza;
        }
      }
    }

    public HlavníOkno()
    {
      try
      {
        InitializeComponent();

        // Saving straight after loading writes the loaded settings back to storage at once.
        nastavení = Projekt.Nastavení.Nastavení.Načti();
        nastavení.Ulož();

        // A null language means no language file was found; the window closes before any game is
        // built.
        NačístJazyk();
        if (jazyk == null)
        {
          MessageBox.Show("Any language files not found.", "Error", MessageBoxButton.OK,
            MessageBoxImage.Error);
          Close();
          return;
        }

        // The first game is built synchronously on the UI thread: random difficulty, no diagonals,
        // size 9, regular shape, generator source.
        Sudoku sudokuGenerátor = new Sudoku(SudokuVlastnosti.Obtížnost.Náhodná, false, 9,
          SudokuVlastnosti.Tvar.Pravidelný, SudokuVlastnosti.Zdroj.Generátor);
        Sudoku = new SudokuHra(sudokuGenerátor, nastavení.Barvy);
        hra.Children.Add(Sudoku);

        // Acts only when the setting is on; a running game is paused, otherwise the request is
        // deferred through požadujePauzu.
        Deactivated += delegate
        {
          if (!nastavení.Rozhraní.PauzaPřiDeaktivaci)
            return;

          if (!sudoku.KonecHry)
            sudoku.Pauza = true;
          else
            požadujePauzu = true;
        };
        Closing += new CancelEventHandler(PředUkončením);

        if (!Directory.Exists(SložkaSeSavy))
          Directory.CreateDirectory(SložkaSeSavy);

        // Passes false so a startup check stays silent when no newer version exists.
        if (nastavení.Rozhraní.KontrolovatAktualizace)
          ZkontrolovatAktualizace(false);
      }
      catch (Exception ex)
      {
        ZpracovatVýjimku(ex.Message);
      }
    }

    /// <summary>
    /// Assigning null first makes the later assignment of the same object count as a change, so
    /// every Jazyk[...] binding re-reads its text.
    /// </summary>
    private void NačístJazyk()
    {
      jazyk = nastavení.Rozhraní.Jazyk;

      /* Hack to reload resources */
      DataContext = null;
      DataContext = this;
    }

    private void NováHra(object sender, EventArgs e)
    {
      try
      {
        // Ignores the request while a previous generation is still running.
        if (generování)
          return;

        NováHra okno = new NováHra(nastavení.NováHra, jazyk);
        NastavOkno(okno);

        // Enter and the button share one handler; the null arguments are ignored there.
        okno.tlačítkoNováHra.Click += new RoutedEventHandler(ZpracováníOknaNováHra);
        // Settings are saved whenever the dialog closes, which captures choices stored by
        // ZpracováníOknaNováHra.
        okno.Closed += delegate
        {
          nastavení.Ulož();
        };
        okno.PreviewKeyDown += delegate (object x, KeyEventArgs y)
        {
          if (y.Key == Key.Return)
            ZpracováníOknaNováHra(null, null);
        };
        okno.ShowDialog();
      }
      catch (Exception ex)
      {
        ZpracovatVýjimku(ex.Message);
      }
    }

    private void ZpracováníOknaNováHra(object sender, RoutedEventArgs e)
    {
      try
      {
        // Relies on NastavOkno having stored the NováHra dialog as the open window.
        NováHra nováHra = (NováHra)otevřenéOkno;
        nastavení.NováHra.Obtížnost = (byte)nováHra.obtížnost.SelectedIndex;
        nastavení.NováHra.Velikost = (byte)nováHra.velikost.SelectedIndex;
        nastavení.NováHra.Tvar = (byte)nováHra.tvar.SelectedIndex;
        nastavení.NováHra.Diagonálně = (nováHra.diagonálně.IsChecked == true);
        // The database option is stored as 0 and anything else as 1.
        nastavení.NováHra.Zdroj = (byte)(nováHra.zdrojDatabáze.IsChecked == true ? 0 : 1);
        nastavení.NováHra.ZobrazovatVarování = nováHra.ZobrazovatVarování;

        bool diagonálně = nastavení.NováHra.Diagonálně;
        // The size index is offset by 4, so index 5 gives size 9 and index 0 gives size 4.
        int velikost = nastavení.NováHra.Velikost + 4;
        // Shape 0 is regular and any other value irregular; source 1 is the generator, anything
        // else the database.
        SudokuVlastnosti.Tvar tvar = (nastavení.NováHra.Tvar == 0 ? SudokuVlastnosti.Tvar.Pravidelný : SudokuVlastnosti.Tvar.Nepravidelný);
        SudokuVlastnosti.Zdroj zdroj = (nastavení.NováHra.Zdroj == 1 ? SudokuVlastnosti.Zdroj.Generátor : SudokuVlastnosti.Zdroj.Databáze);
        SudokuVlastnosti.Obtížnost obtížnost = SudokuVlastnosti.Obtížnost.Náhodná;

        // Indices 0–5 map to difficulties; any other value keeps the Náhodná default.
        switch (nastavení.NováHra.Obtížnost)
        {
          case 0:
            obtížnost = SudokuVlastnosti.Obtížnost.Náhodná;
            break;
          case 1:
            obtížnost = SudokuVlastnosti.Obtížnost.VelmiLehká;
            break;
          case 2:
            obtížnost = SudokuVlastnosti.Obtížnost.Lehká;
            break;
          case 3:
            obtížnost = SudokuVlastnosti.Obtížnost.Střední;
            break;
          case 4:
            obtížnost = SudokuVlastnosti.Obtížnost.Těžká;
            break;
          case 5:
            obtížnost = SudokuVlastnosti.Obtížnost.VelmiTěžká;
            break;
        }

        // Ending the old game first also makes a deactivation during generation land in
        // požadujePauzu instead of pausing a game.
        if (!sudoku.KonecHry)
          sudoku.KonecHry = true;

        textZašednutí.SetBinding(TextBlock.TextProperty, textNačítání);
        zašednutí.Visibility = Visibility.Visible;

        Sudoku novéSudoku = null;
        // Both control groups stay disabled until the worker completes, whether it succeeds or
        // fails.
        NastavitEnabledGenerování(false);
        NastavitEnabledHerníTlačítka(false);
        generování = true;

        BackgroundWorker bw = new BackgroundWorker();
        bw.DoWork += delegate
        {
          // Runs off the UI thread and touches no controls; any exception surfaces as y.Error in
          // the completion handler.
          novéSudoku = new Sudoku(obtížnost, diagonálně, velikost, tvar, zdroj);
        };
        // If construction failed, novéSudoku stays null and the old, already ended game remains on
        // the board.
        bw.RunWorkerCompleted += delegate (object x, RunWorkerCompletedEventArgs y)
        {
          generování = false;
          if (novéSudoku != null)
          {
            hra.Children.Remove(sudoku);
            // Assigned through the property so the old game is torn down and the new one's events
            // are wired before it is added to the panel.
            Sudoku = new SudokuHra(novéSudoku, nastavení.Barvy);
            hra.Children.Add(sudoku);
            časomíra.Text = "0:00";
          }
          zašednutí.Visibility = Visibility.Collapsed;
          NastavitEnabledGenerování(true);
          NastavitEnabledHerníTlačítka(true);
          this.Focus();

          // Applies a deferred pause; Pauza() then either hides the loading overlay or replaces
          // its text with the pause text.
          sudoku.Pauza = požadujePauzu;
          požadujePauzu = false;
          Pauza();

          // Known failure types get localized messages; any other error shows its raw message.
          if (y.Error is SudokuNotFoundException)
            ZpracovatVýjimku(Jazyk["sudokuNotFoundDialog.text"], Jazyk["sudokuNotFoundDialog.title"]);
          else if (y.Error is WebException)
            ZpracovatVýjimku(Jazyk["sudokuWebException.text"], Jazyk["sudokuWebException.title"]);
          else if (y.Error != null)
            ZpracovatVýjimku(y.Error.Message);
        };
        bw.RunWorkerAsync();

        // The dialog closes right after the worker starts, and generation continues behind the
        // overlay.
        otevřenéOkno.Close();
      }
      catch (Exception ex)
      {
        ZpracovatVýjimku(ex.Message);
      }
    }

    private void ZkontrolovatAktualizace(object sender, EventArgs e)
    {
      // Menu-triggered checks pass true, so the user is also told when the program is up to date.
      ZkontrolovatAktualizace(true);
    }

    private void ZkontrolovatAktualizace(bool zobrazitAktuálníVerzi = false)
    {
      try
      {
        if (kontrolaAktualizací)
          return;
        kontrolaAktualizací = true;

        bool existujeNováVerze = false;
        BackgroundWorker bw = new BackgroundWorker();
        bw.DoWork += delegate
        {
          // Network access happens on the worker thread; the result is read only in the completion
          // handler.
          existujeNováVerze = program.ExistujeNováVerze();
        };
        bw.RunWorkerCompleted += delegate (object x, RunWorkerCompletedEventArgs y)
        {
          kontrolaAktualizací = false;
          if (y.Error is WebException)
            ZpracovatVýjimku(Jazyk["updateDialog.webException.text"], Jazyk["updateDialog.webException.title"]);
          else if (y.Error != null)
            ZpracovatVýjimku(y.Error.Message);
          else
          {
            if (existujeNováVerze)
            {
              // A zero patch number is omitted: {1, 2, 0} gives "v1.2" and {1, 2, 3} gives
              // "v1.2.3".
              string verzeProgramu = "v" + program.NováVerze[0] + "." + program.NováVerze[1];
              if (program.NováVerze[2] != 0)
                verzeProgramu += "." + program.NováVerze[2];

              // The %version% placeholder contains no regex metacharacters, so it matches
              // literally.
              string titulek = Regex.Replace(Jazyk["updateDialog.found.title"], "%version%", verzeProgramu);
              string zpráva = Regex.Replace(Jazyk["updateDialog.found.text"], "%version%", verzeProgramu);

              MessageBoxResult volba = MessageBox.Show(this, zpráva, titulek, MessageBoxButton.YesNo,
                MessageBoxImage.Question);

              if (volba == MessageBoxResult.Yes)
              {
                Uri adresa;
                // Only absolute http or https addresses are opened in the shell; any other value
                // is ignored without a message.
                if (Uri.TryCreate(program.UrlNovéVerze, UriKind.Absolute, out adresa)
                  && (adresa.Scheme == Uri.UriSchemeHttp || adresa.Scheme == Uri.UriSchemeHttps))
                  Process.Start(adresa.AbsoluteUri);
              }
            }
            else if (zobrazitAktuálníVerzi)
              MessageBox.Show(this, Jazyk["updateDialog.notFound.text"], Jazyk["updateDialog.notFound.title"],
                MessageBoxButton.OK, MessageBoxImage.Information);
          }
        };
        bw.RunWorkerAsync();
      }
      catch (Exception ex)
      {
        ZpracovatVýjimku(ex.Message);
      }
    }

    /// <summary>
    /// Brings the pause button, the menu header and icon, and the overlay into line with the game's
    /// Pauza state; the unpaused branch also hides the loading overlay.
    /// </summary>
    private void Pauza()
    {
      if (sudoku.Pauza)
      {
        tlačítkoPauza.SetBinding(Button.ContentProperty, textPokračovat);

        menuPauza.SetBinding(MenuItem.HeaderProperty, textMenuPokračovat);
        ((Image)menuPauza.Icon).Source = obrázekPokračovat;

        textZašednutí.SetBinding(TextBlock.TextProperty, textHraPauza);
        zašednutí.Visibility = Visibility.Visible;
      }
      else
      {
        tlačítkoPauza.SetBinding(Button.ContentProperty, textPauza);

        menuPauza.SetBinding(MenuItem.HeaderProperty, textMenuPauza);
        ((Image)menuPauza.Icon).Source = obrázekPauza;

        zašednutí.Visibility = Visibility.Collapsed;
      }
    }

    private void Pauza(object sender, EventArgs e)
    {
      // Toggles only while the button is enabled, so menu and keyboard routes respect the disabled
      // state during generation and after a solve.
      if (tlačítkoPauza.IsEnabled)
        sudoku.Pauza = !sudoku.Pauza;
    }

    /// <summary>
    /// Controls that start or restart a game; the pause button belongs to both groups, so whichever
    /// method runs last sets its state.
    /// </summary>
    private void NastavitEnabledGenerování(bool enabled)
    {
      menuNováHra.IsEnabled = enabled;
      menuRestart.IsEnabled = enabled;
      tlačítkoNováHra.IsEnabled = enabled;
      tlačítkoPauza.IsEnabled = enabled;
      tlačítkoRestart.IsEnabled = enabled;
    }

    /// <summary>
    /// Controls that act on the current game; they are disabled after solving and re-enabled by
    /// restart, new game or load.
    /// </summary>
    private void NastavitEnabledHerníTlačítka(bool enabled)
    {
      tlačítkoPauza.IsEnabled = enabled;
      tlačítkoZkontrolovat.IsEnabled = enabled;
      tlačítkoŘešení.IsEnabled = enabled;
      menuPauza.IsEnabled = enabled;
      menuZkontrolovat.IsEnabled = enabled;
      menuVyřešit.IsEnabled = enabled;
      menuZobrazitŘešení.IsEnabled = enabled;
    }

    private void Vyřešit(object sender, RoutedEventArgs e)
    {
      try
      {
        // Game buttons stay disabled after auto-solving until a restart, a new game or a load.
        NastavitEnabledHerníTlačítka(false);

        // Asks the game control to fill in the whole solution.
        sudoku.Řešení();
      }
      catch (Exception ex)
      {
        ZpracovatVýjimku(ex.Message);
      }
    }

    private void Řešení(object sender, RoutedEventArgs e)
    {
      try
      {
        // Toggles the window; its Closed handler also resets the header and field when the user
        // closes the window directly.
        if (oknoŘešení == null)
        {
          menuZobrazitŘešení.SetBinding(MenuItem.HeaderProperty, textMenuSkrýtŘešení);

          // Renders the game in its solved state, in colour, for display.
          oknoŘešení = new Řešení(new SudokuTisk(sudoku, StavSudoku.VyřešenáHra, Hry.Barvy.Barevně), jazyk);
          oknoŘešení.Closed += delegate
          {
            menuZobrazitŘešení.SetBinding(MenuItem.HeaderProperty, textMenuZobrazitŘešení);
            oknoŘešení = null;
          };
          oknoŘešení.Show();
        }
        else
        {
          menuZobrazitŘešení.SetBinding(MenuItem.HeaderProperty, textMenuZobrazitŘešení);
          oknoŘešení.Close();
          oknoŘešení = null;
        }
      }
      catch (Exception ex)
      {
        ZpracovatVýjimku(ex.Message);
      }
    }

    private void Zkontrolovat(object sender, RoutedEventArgs e)
    {
      try
      {
        // True means the board is solved: the game buttons are locked and the elapsed time is
        // substituted for %time%, for example "12:07".
        if (sudoku.Zkontrolovat())
        {
          NastavitEnabledHerníTlačítka(false);

          string text = Regex.Replace(Jazyk["solvedDialog.text"], "%time%",
            sudoku.Minuty.ToString() + ":" + sudoku.Sekundy.ToString("00"));
          MessageBox.Show(this, text, Jazyk["solvedDialog.title"], MessageBoxButton.OK,
            MessageBoxImage.Information);
        }
      }
      catch (Exception ex)
      {
        ZpracovatVýjimku(ex.Message);
      }
    }

    private void Restart(object sender, RoutedEventArgs e)
    {
      try
      {
        MessageBoxResult volba = MessageBox.Show(this, Jazyk["restartDialog.text"], Jazyk["restartDialog.title"],
          MessageBoxButton.YesNo, MessageBoxImage.Question);
        if (volba == MessageBoxResult.Yes)
        {
          // Re-enabling is needed because solving or auto-solving left the game buttons disabled.
          sudoku.Restartovat();
          NastavitEnabledHerníTlačítka(true);
        }
      }
      catch (Exception ex)
      {
        ZpracovatVýjimku(ex.Message);
      }
    }

    private void Tisk(object sender, RoutedEventArgs e)
    {
      try
      {
        // The dialog receives the print settings object, which is saved when the dialog closes.
        Tisk okno = new Tisk(jazyk, sudoku, nastavení.Tisk);
        NastavOkno(okno);

        okno.Closed += delegate
        {
          nastavení.Ulož();
        };
        okno.ShowDialog();
      }
      catch (Exception ex)
      {
        ZpracovatVýjimku(ex.Message);
      }
    }

    private void Uložit(object sender, RoutedEventArgs e)
    {
      try
      {
        if (!Directory.Exists(SložkaSeSavy))
          Directory.CreateDirectory(SložkaSeSavy);

        // A game that already has a save path is overwritten in place; otherwise the Save As
        // dialog is shown.
        if (!String.IsNullOrWhiteSpace(sudoku.MístoUložení))
          sudoku.Uložit();
        else
          UložitJako(sender, e);
      }
      catch (Exception ex)
      {
        ZpracovatVýjimku(ex.Message);
      }
    }

    private void UložitJako(object sender, RoutedEventArgs e)
    {
      try
      {
        if (!Directory.Exists(SložkaSeSavy))
          Directory.CreateDirectory(SložkaSeSavy);

        Microsoft.Win32.SaveFileDialog dialog = new Microsoft.Win32.SaveFileDialog();
        dialog.Filter = Jazyk["saveFileDialog.filter"] + " (*.sav)|*.sav";
        dialog.InitialDirectory = SložkaSeSavy;
        dialog.DefaultExt = "sav";
        dialog.AddExtension = true;
        dialog.OverwritePrompt = true;
        dialog.ValidateNames = true;
        dialog.Title = Jazyk["saveFileDialog.title"];
        int i;
        // Finds the first free default name in the saves folder: with sudoku1.sav and sudoku2.sav
        // present, it proposes sudoku3.sav.
        for (i = 1; File.Exists(SložkaSeSavy + "sudoku" + i.ToString() + ".sav"); i++) ;
        dialog.FileName = "sudoku" + i + ".sav";
        if (dialog.ShowDialog(this) == true)
          sudoku.Uložit(dialog.FileName);
      }
      catch (Exception ex)
      {
        ZpracovatVýjimku(ex.Message);
      }
    }

    private void Načíst(object sender, RoutedEventArgs e)
    {
      try
      {
        if (!Directory.Exists(SložkaSeSavy))
          Directory.CreateDirectory(SložkaSeSavy);

        var ofd = new Microsoft.Win32.OpenFileDialog();
        ofd.InitialDirectory = SložkaSeSavy;
        ofd.Filter = Jazyk["openFileDialog.filter"] + " (*.sav)|*.sav";
        ofd.Title = Jazyk["openFileDialog.title"];
        if (ofd.ShowDialog(this) == true)
        {
          // Loading comes first, so a failed read leaves the current game untouched.
          SudokuHra nové = SudokuHra.Načíst(ofd.FileName, nastavení.Barvy);

          // Ends and swaps the current game the same way as after generation.
          if (!sudoku.KonecHry)
            sudoku.KonecHry = true;
          hra.Children.Remove(sudoku);
          Sudoku = nové;
          hra.Children.Add(sudoku);
          časomíra.Text = (sudoku.Minuty).ToString() + ":" + ((sudoku.Sekundy).ToString("00"));
          NastavitEnabledHerníTlačítka(true);

          // Shows the overlay if the loaded game is paused.
          Pauza();
        }
      }
      catch (FormatException)
      {
        // A FormatException is reported as an incorrect file format instead of its raw message.
        ZpracovatVýjimku(Jazyk["exceptions.incorrectFileFormat"]);
      }
      catch (Exception ex)
      {
        ZpracovatVýjimku(ex.Message);
      }
    }

    private void Nastavení(object sender, RoutedEventArgs e)
    {
      try
      {
        // The dialog receives the live settings object; the values are written back only in
        // ZpracováníOknaNastavení.
        Nastavení okno = new Nastavení(nastavení);
        NastavOkno(okno);

        okno.uložit.Click += new RoutedEventHandler(ZpracováníOknaNastavení);
        okno.PreviewKeyDown += delegate (object x, KeyEventArgs y)
        {
          if (y.Key == Key.Return)
            ZpracováníOknaNastavení(null, null);
        };
        okno.ShowDialog();
      }
      catch (Exception ex)
      {
        ZpracovatVýjimku(ex.Message);
      }
    }

    private void ZpracováníOknaNastavení(object sender, RoutedEventArgs e)
    {
      try
      {
        Nastavení okno = (Nastavení)otevřenéOkno;
        // The selected item's text is the key used to look up the language in the dialog's Jazyky
        // collection.
        nastavení.Rozhraní.Jazyk = okno.Jazyky[((ComboBoxItem)okno.rozhraní_jazyk.SelectedItem).Content.ToString()];
        nastavení.Rozhraní.PauzaPřiDeaktivaci = (okno.rozhraní_pauzaPřiDeaktivaci.IsChecked == true);
        nastavení.Rozhraní.DotazPředUkončením = (okno.rozhraní_dotazPředUkončením.IsChecked == true);
        nastavení.Rozhraní.KontrolovatAktualizace = (okno.rozhraní_kontrolovatAktualizace.IsChecked == true);
        // Each colour is read from a swatch background, which must be a SolidColorBrush for the
        // cast to succeed.
        nastavení.Barvy.Buňka = (SolidColorBrush)okno.barvy_buňka.Background;
        nastavení.Barvy.Ohraničení = (SolidColorBrush)okno.barvy_ohraničení.Background;
        nastavení.Barvy.Výběr = (SolidColorBrush)okno.barvy_výběr.Background;
        nastavení.Barvy.Předvyplněno = (SolidColorBrush)okno.barvy_předvyplněno.Background;
        nastavení.Barvy.Nezkontrolováno = (SolidColorBrush)okno.barvy_nezkontrolováno.Background;
        nastavení.Barvy.Dobře = (SolidColorBrush)okno.barvy_dobře.Background;
        nastavení.Barvy.Špatně = (SolidColorBrush)okno.barvy_špatně.Background;

        // The settings are saved, then the bindings are reloaded for a possibly new language, and
        // the board is repainted with the new colours.
        nastavení.Ulož();
        NačístJazyk();
        sudoku.ZměnaBarev(nastavení.Barvy);

        okno.Close();
      }
      catch (Exception ex)
      {
        ZpracovatVýjimku(ex.Message);
      }
    }

    private void Nápověda(object sender, EventArgs e)
    {
      try
      {
        Nápověda okno = new Nápověda(jazyk);
        NastavOkno(okno);

        okno.ShowDialog();
      }
      catch (Exception ex)
      {
        ZpracovatVýjimku(ex.Message);
      }
    }

    private void OProgramu(object sender, EventArgs e)
    {
      try
      {
        OProgramu okno = new OProgramu(jazyk);
        NastavOkno(okno);

        okno.ShowDialog();
      }
      catch (Exception ex)
      {
        ZpracovatVýjimku(ex.Message);
      }
    }

    private void PředUkončením(object sender, CancelEventArgs e)
    {
      try
      {
        // Closing is cancelled unless the user answers Yes; when the setting is off the window
        // closes without asking.
        if (nastavení.Rozhraní.DotazPředUkončením)
          e.Cancel = MessageBox.Show(this, Jazyk["beforeExitDialog.text"], Jazyk["beforeExitDialog.title"],
            MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes;
      }
      catch (Exception ex)
      {
        ZpracovatVýjimku(ex.Message);
      }
    }

    private void Konec(object sender, RoutedEventArgs e)
    {
      Close();
    }

    /// <summary>
    /// Must run before ShowDialog: it centres the dialog on and parents it to this window, binds
    /// the dialog to its own properties, and records it as otevřenéOkno until it closes.
    /// </summary>
    private void NastavOkno(Window okno)
    {
      try
      {
        okno.WindowStartupLocation = WindowStartupLocation.CenterOwner;
        okno.Owner = this;
        okno.DataContext = okno;
        okno.Closed += delegate
        {
          otevřenéOkno = null;
        };

        otevřenéOkno = okno;
      }
      catch (Exception ex)
      {
        ZpracovatVýjimku(ex.Message);
      }
    }

    /// <summary>
    /// Static so any code can report a problem; the default title is the unlocalized "Warning", and
    /// the message box is owned by the application's main window.
    /// </summary>
    public static void ZpracovatVýjimku(string text, string title = "Warning")
    {
      MessageBox.Show(Application.Current.MainWindow, text, title, MessageBoxButton.OK, MessageBoxImage.Warning);
    }
  }
}
