/*
 * Runs options of the bundled batch script through the window and checks the log it produces, how
 * dialog answers reach the script, how a missing or failing script is reported, the confirmed
 * restart, the support button and the cleaning and translation of single log lines. Tests change
 * process-wide state, meaning the script file's location and environment variables read by the
 * app, and restore it in finally blocks. Because tests run one at a time, these changes cannot
 * leak into a test running alongside. Translate reaches two private MainForm methods through
 * reflection, so renaming either of them breaks these tests at run time.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

public sealed class ScriptRunTests
{
    /// <summary>
    /// The script is expected next to the test binaries; one test moves it away and back.
    /// </summary>
    private static readonly string ScriptPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TuningWin11 7.2(valmerex).bat");

    [Fact]
    public void OptionOneLogsScriptLinesTranslated()
    {
        using (WindowDriver driver = new WindowDriver())
        {
            driver.ChooseLanguage(AppLanguage.English);
            driver.Run("1");
            driver.WaitUntil(delegate { return driver.Log.Text.Contains("=== Option 1 finished ==="); });
            Assert.Contains("=== Option 1: Registry backup and restore point - start ===", driver.Log.Text);
            Assert.Contains("Windows 11 25H2 | Version 7.2", driver.Log.Text);
            Assert.Contains("Creating registry backup...", driver.Log.Text);
            Assert.Contains("System restore point (25H2)", driver.Log.Text);
            // No [EXIT] line appears for this successful run, while the failing option 9 below
            // logs one.
            Assert.DoesNotContain("[EXIT]", driver.Log.Text);
            Assert.Contains("Finished.", driver.Texts<Label>());
        }
    }

    [Fact]
    public void AnswersReachTheScriptAndCancelStartsNothing()
    {
        using (WindowDriver driver = new WindowDriver())
        {
            driver.ChooseLanguage(AppLanguage.English);
            // The three answers are used in order by option 2's three questions: Yes for GodMode,
            // No for the left taskbar and No for Windows Update.
            driver.Answer(DialogResult.Yes);
            driver.Answer(DialogResult.No);
            driver.Answer(DialogResult.No);
            driver.Run("2");
            driver.WaitUntil(delegate { return driver.Log.Text.Contains("=== Option 2 finished ==="); });
            // Each answered dialog adds its title, so all three questions must have been shown.
            Assert.Equal(new[] { "Question", "Question", "Question" }, driver.DialogTitles);
            Assert.Contains("GodMode: Yes", driver.Log.Text);
            Assert.Contains("Taskbar Left: No", driver.Log.Text);
            Assert.Contains("Skipping Windows Update changes.", driver.Log.Text);

            // Index 2 selects the third power mode, which the log shows as Power saver.
            driver.Choose(2, DialogResult.OK);
            driver.Run("7");
            driver.WaitUntil(delegate { return driver.Log.Text.Contains("=== Option 7 finished ==="); });
            Assert.Contains("Activating: Power saver (SCHEME_MAX)...", driver.Log.Text);

            driver.Click("clear_button");
            driver.Choose(1, DialogResult.Cancel);
            driver.Run("7");
            driver.WaitForAnswers();
            // Titles 0 to 2 come from option 2 and title 3 from the first option 7 run, so index 4
            // is the cancelled choice.
            Assert.Equal("Power mode", driver.DialogTitles[4]);
            // Cancelling the choice starts no script, so nothing is logged.
            Assert.Equal(string.Empty, driver.Log.Text);
        }
    }

    [Fact]
    public void MissingScriptShowsErrorAndFailingScriptLogsExitCode()
    {
        using (WindowDriver driver = new WindowDriver())
        {
            driver.ChooseLanguage(AppLanguage.English);
            // Hides the script so that running option 1 reports it as missing.
            File.Move(ScriptPath, ScriptPath + ".away");
            try
            {
                // The OK closes the error dialog shown for the missing script.
                driver.Answer(DialogResult.OK);
                driver.Run("1");
                driver.WaitForAnswers();
            }
            finally
            {
                // Restores the script before the assertions, so a failed assertion cannot leave it
                // missing for later tests.
                File.Move(ScriptPath + ".away", ScriptPath);
            }

            Assert.Equal("Script missing", driver.DialogTitles[0]);
            Assert.Equal(string.Empty, driver.Log.Text);

            driver.Run("9");
            driver.WaitUntil(delegate { return driver.Log.Text.Contains("=== Option 9 finished ==="); });
            // Option 9 fails without its installer, and the script's nonzero exit code is logged
            // as [EXIT] 1.
            Assert.Contains("[Error] DXSETUP.exe was not found in the directx folder.", driver.Log.Text);
            Assert.Contains("[EXIT] 1", driver.Log.Text);
        }
    }

    [Fact]
    public void RestartRunsShutdownOnlyWhenConfirmed()
    {
        string record = Path.GetTempFileName();
        File.Delete(record);
        Environment.SetEnvironmentVariable("TUNINGWIN11_SHUTDOWN_RECORD", record);
        try
        {
            using (WindowDriver driver = new WindowDriver())
            {
                // The window stays in its starting language here, so the Polish texts below are
                // expected and Click looks up buttons in the driver's default language.
                driver.Answer(DialogResult.No);
                driver.Click("restart_button");
                driver.WaitForAnswers();
                // Declining the restart confirmation must not reach shutdown, so no record file
                // appears.
                Assert.False(File.Exists(record));
                Assert.Equal(string.Empty, driver.Log.Text);

                // With the record variable set to the temporary directory instead of a file, the
                // test expects the Polish error line and the error status label.
                Environment.SetEnvironmentVariable("TUNINGWIN11_SHUTDOWN_RECORD", Path.GetTempPath());
                driver.Answer(DialogResult.Yes);
                // The OK closes the error dialog that follows the failed start.
                driver.Answer(DialogResult.OK);
                driver.Click("restart_button");
                driver.WaitForAnswers();
                Assert.Contains("[ERROR] Nie udało się uruchomić shutdown.exe.", driver.Log.Text);
                Assert.Contains("Wystąpił błąd.", driver.Texts<Label>());

                Environment.SetEnvironmentVariable("TUNINGWIN11_SHUTDOWN_RECORD", record);
                driver.Answer(DialogResult.Yes);
                driver.Click("restart_button");
                driver.WaitUntil(delegate { return File.Exists(record); });
                // The recorded arguments request an immediate restart.
                Assert.Equal("/r /t 0", File.ReadAllText(record).Trim());
                Assert.Contains("=== Ponowne uruchamianie Windows ===", driver.Log.Text);
            }
        }
        finally
        {
            Environment.SetEnvironmentVariable("TUNINGWIN11_SHUTDOWN_RECORD", null);
            File.Delete(record);
        }
    }

    [Fact]
    public void SupportChecksAddressBeforeHandingItToTheShell()
    {
        using (WindowDriver driver = new WindowDriver())
        {
            driver.ChooseLanguage(AppLanguage.English);
            // The OK is queued for a dialog the support action may show; no wait follows, so the
            // assertions read the log right after the click.
            driver.Answer(DialogResult.OK);
            driver.Click("support_button");
            Assert.StartsWith("[INFO] Opening the PayPal support page...", driver.Log.Text);
            Assert.DoesNotContain("Invalid support address.", driver.Log.Text);
        }
    }

    [Fact]
    public void LogLinesAreCleanedAndTranslated()
    {
        using (WindowDriver driver = new WindowDriver())
        {
            driver.ChooseLanguage(AppLanguage.English);
            // The Polish lines below are written without diacritics, and the translation must
            // still match them.
            Assert.Equal("[OK] Virtual memory optimization completed.", Translate(driver.Form, "[OK] Optymalizacja pamieci wirtualnej zostala zakonczona."));
            Assert.Equal("Option 6 - Deep Clean completed successfully (Win11 25H2).", Translate(driver.Form, "Opcja 6 - Deep Clean zakonczona poprawnie (Win11 25H2)."));
            // ANSI colour escape sequences are stripped before translation.
            Assert.Equal("[OK] Services were configured.", Translate(driver.Form, "\u001b[32m[OK] Uslugi zostaly skonfigurowane.\u001b[0m"));
            // Text that was mis-decoded from UTF-8 is repaired, so the Polish phrase can be
            // matched and translated.
            Assert.Equal("Cleaning temporary files...", Translate(driver.Form, "Czyszczenie plikÃ³w tymczasowych..."));
            // A progress bar line passes through unchanged.
            Assert.Equal("[===== 45.0% =====]", Translate(driver.Form, "[===== 45.0% =====]"));
            Assert.Equal("Visual C++ Redistributable installation completed.", Translate(driver.Form, "Instalacja Visual C++ Redistributable zakonczona."));
            Assert.Equal("Option 11 - security scan completed.", Translate(driver.Form, "Opcja 11 - skanowanie bezpieczenstwa zakonczone."));
            Assert.Equal("Cannot lock the current drive.", Translate(driver.Form, "Nie można zablokować bieżącego dysku."));
            Assert.Equal("Installing.", Translate(driver.Form, "Trwa instalacja."));
            Assert.Equal("Component store analysis.", Translate(driver.Form, "Analiza magazynu komponentów."));

            driver.ChooseLanguage(AppLanguage.German);
            Assert.Equal("Das aktuelle Laufwerk kann nicht gesperrt werden.", Translate(driver.Form, "Nie można zablokować bieżącego dysku."));
            Assert.Equal("Installation lauft.", Translate(driver.Form, "Trwa instalacja."));

            driver.ChooseLanguage(AppLanguage.Polish);
            // In Polish the line is not translated, but the missing diacritics are restored.
            Assert.Equal("Zarządzanie pamięcią: Pamięci podręcznej", Translate(driver.Form, "Zarządzanie pamiecia: Pamieci podrecznej"));
        }
    }

    /// <summary>
    /// Runs the two private steps in the same order the log uses: SanitizeOutput first, then
    /// TranslateBatchLogLine on its result.
    /// </summary>
    private static string Translate(MainForm form, string line)
    {
        BindingFlags flags = BindingFlags.Instance | BindingFlags.NonPublic;
        // GetMethod returns null when a method is renamed or becomes static, and the following
        // Invoke call then throws.
        object sanitized = typeof(MainForm).GetMethod("SanitizeOutput", flags).Invoke(form, new object[] { line });
        return (string)typeof(MainForm).GetMethod("TranslateBatchLogLine", flags).Invoke(form, new[] { sanitized });
    }
}
