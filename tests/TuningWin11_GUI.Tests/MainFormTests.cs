/*
 * Drives a live MainForm through WindowDriver and checks its starting layout, its relabelling for
 * each language, the choice dialog's return values, the debloat option and the clear and close
 * buttons. One test reads the C# sources to check that every literal text key resolves in every
 * language. Dialog answers are queued before the action that opens the dialog, because the
 * driver's timer answers dialogs from its queue in order. The debloat test points the app at a
 * temporary file through an environment variable and removes that variable in a finally block.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Xunit;

public sealed class MainFormTests
{
    [Fact]
    public void StartOpensPolishWindowWithFourteenOptionsAndLogo()
    {
        using (WindowDriver driver = new WindowDriver())
        {
            Assert.True(driver.Form.Visible);
            // The window title is compared in full, so any change to the displayed version string
            // must be made here too.
            Assert.Equal("TuningWin11(valmerex)-7.2 25H2 | 09.05.2026", driver.Form.Text);
            Assert.Contains("Uruchom opcję", driver.Texts<Button>());
            Assert.Equal(14, driver.Options.Items.Count);
            Assert.Equal("2. Optymalizacja systemu i prywatności", driver.Options.SelectedItem.ToString());
            Assert.NotNull(WindowDriver.Find<PictureBox>(driver.Form).Image);
            Assert.NotNull(driver.Form.Icon);
        }
    }

    [Fact]
    public void LanguageRelabelsWindowAndKeepsSelectedOption()
    {
        using (WindowDriver driver = new WindowDriver())
        {
            // Index 6 is option 7, which must stay selected after each language switch.
            driver.Options.SelectedIndex = 6;
            driver.ChooseLanguage(AppLanguage.English);
            Assert.Contains("Windows 11 Tuning", driver.Texts<Label>());
            // The buttons are compared in control-tree order, so reordering them on the form
            // breaks this assertion.
            Assert.Equal(new[] { "Run option", "Restart Windows", "Support", "Clear log", "Close" }, driver.Texts<Button>());
            Assert.Equal("7. Power mode", driver.Options.SelectedItem.ToString());
            Assert.Equal("14. Debloat - remove Microsoft Store apps (GUI)", driver.Options.Items[13].ToString());

            driver.ChooseLanguage(AppLanguage.German);
            Assert.Contains("Windows 11 Optimierung", driver.Texts<Label>());
            Assert.Equal(new[] { "Option ausfuhren", "Windows neu starten", "Unterstutzen", "Log leeren", "Schliessen" }, driver.Texts<Button>());
            Assert.Equal("7. Energiemodus", driver.Options.SelectedItem.ToString());
        }
    }

    [Fact]
    public void EveryTextKeyTheSourcesUseResolvesInAllLanguages()
    {
        // Goes up five directories from the test output folder to reach src, so this depends on
        // the build output depth.
        string sources = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", "..", "src");
        List<string> keys = new List<string>();
        foreach (string file in Directory.GetFiles(sources, "*.cs"))
        {
            // Collects only calls whose key is a string literal; keys built at run time are not
            // checked.
            foreach (Match match in Regex.Matches(File.ReadAllText(file), @"UiText\.T\(\w+, ""(\w+)""\)"))
            {
                keys.Add(match.Groups[1].Value);
            }
        }

        // Guards against a wrong path or pattern that matches nothing and would let the loops
        // below pass vacuously.
        Assert.True(keys.Count > 50);
        foreach (AppLanguage language in new[] { AppLanguage.Polish, AppLanguage.English, AppLanguage.German })
        {
            foreach (string key in keys)
            {
                // A result equal to the key itself is treated as an unresolved entry.
                Assert.NotEqual(key, UiText.T(language, key));
            }

            for (int id = 1; id <= 14; id++)
            {
                Assert.NotEqual("option_" + id, UiText.GetOptionName(language, id.ToString()));
            }
        }
    }

    [Fact]
    public void ChoiceDialogReturnsCheckedItemOnOkAndNullOnCancel()
    {
        using (WindowDriver driver = new WindowDriver())
        {
            ChoiceItem[] items = new[] { new ChoiceItem("1", "one"), new ChoiceItem("2", "two"), new ChoiceItem("3", "three") };
            // Choosing index 1 checks the second radio button, so OK must return "2".
            driver.Choose(1, DialogResult.OK);
            Assert.Equal("2", ChoiceDialog.Show(driver.Form, "title", "prompt", items, "OK", "Cancel"));
            // With no radio button changed, OK returns "1", showing that the first item starts
            // checked.
            driver.Answer(DialogResult.OK);
            Assert.Equal("1", ChoiceDialog.Show(driver.Form, "title", "prompt", items, "OK", "Cancel"));
            driver.Choose(2, DialogResult.Cancel);
            // Cancel returns null even though the third item was checked.
            Assert.Null(ChoiceDialog.Show(driver.Form, "title", "prompt", items, "OK", "Cancel"));
        }
    }

    [Fact]
    public void DebloatRemovesInstalledAppsAndFindsThemGoneOnSecondRun()
    {
        // Creates a unique temporary path, then deletes the file so the run starts with no state
        // file.
        string state = Path.GetTempFileName();
        File.Delete(state);
        Environment.SetEnvironmentVariable("TUNINGWIN11_APPX_STATE", state);
        try
        {
            using (WindowDriver driver = new WindowDriver())
            {
                driver.ChooseLanguage(AppLanguage.English);
                // The Yes is queued for the confirmation that option 14 shows before it removes
                // anything.
                driver.Answer(DialogResult.Yes);
                driver.Run("14");
                driver.WaitUntil(delegate { return driver.Log.Text.Contains("=== Option 14 finished ==="); });
                Assert.Contains("[OK] Removed: Microsoft.BingNews", driver.Log.Text);
                Assert.Contains("[OK] Removed: Clipchamp.Clipchamp", driver.Log.Text);
                Assert.Contains("[INFO] Not installed: Microsoft.People", driver.Log.Text);
                // The expected count is written as 12 plus 2, with one element of Lines left out
                // of it.
                Assert.Equal(12 + 2, driver.Log.Lines.Length - 1);
                Assert.DoesNotContain("BingNews", File.ReadAllText(state));
                // Apps the option does not remove stay in the state file.
                Assert.Contains("Microsoft.WindowsCalculator", File.ReadAllText(state));

                driver.Click("clear_button");
                driver.Answer(DialogResult.Yes);
                // The second run reads the state the first run wrote, so the removed apps are
                // reported as not installed.
                driver.Run("14");
                driver.WaitUntil(delegate { return driver.Log.Text.Contains("=== Option 14 finished ==="); });
                Assert.Contains("[INFO] Not installed: Microsoft.BingNews", driver.Log.Text);
                Assert.DoesNotContain("Removed", driver.Log.Text);

                driver.Click("clear_button");
                // Declining the confirmation starts nothing, so the log stays empty.
                driver.Answer(DialogResult.No);
                driver.Run("14");
                driver.WaitForAnswers();
                Assert.Equal(string.Empty, driver.Log.Text);
            }
        }
        finally
        {
            // Clears the variable even on failure, so later tests in the same process do not see
            // it.
            Environment.SetEnvironmentVariable("TUNINGWIN11_APPX_STATE", null);
            File.Delete(state);
        }
    }

    [Fact]
    public void ClearEmptiesLogAndCloseClosesWindow()
    {
        using (WindowDriver driver = new WindowDriver())
        {
            driver.Log.AppendText("line");
            driver.Click("clear_button");
            Assert.Equal(string.Empty, driver.Log.Text);
            driver.Click("close_button");
            // Gives the close request time to be processed before the visibility check.
            driver.Pump(100);
            Assert.False(driver.Form.Visible);
        }
    }
}
