/*
 * Keeps every translated UI string in one static table and looks each one up by key and language.
 * Each key maps to three strings in AppLanguage order (Polish, English, German), so the enum's
 * integer value picks the column directly. Format placeholders such as {0} and {1} stay in the
 * text, and callers fill them with string.Format. Option names are stored under keys built from
 * the option Id, and GetOptionName builds those keys on top of T. An unknown key falls back to
 * showing the key itself instead of throwing, so a missing translation shows up on screen rather
 * than crashing.
 */
using System.Collections.Generic;

internal static class UiText
{
    /// <summary>
    /// Every array needs exactly one entry per AppLanguage member, in enum order. Adding a language
    /// means appending a column to every row, because a shorter row throws IndexOutOfRangeException
    /// when that language is looked up. Entries that contain {0} or {1} expect that many
    /// string.Format arguments at the call site. For example, status_running takes the option Id,
    /// and log_start takes the Id and the option name. The option_N keys follow the "option_" + id
    /// pattern that GetOptionName builds. The shown code builds this table once, when the class is
    /// first used, and afterwards only reads it.
    /// </summary>
    private static readonly Dictionary<string, string[]> Texts = new Dictionary<string, string[]>
    {
        { "window_title", new[] { "TuningWin11(valmerex)-7.2 25H2 | 09.05.2026", "TuningWin11(valmerex)-7.2 25H2 | 09.05.2026", "TuningWin11(valmerex)-7.2 25H2 | 09.05.2026" } },
        { "hero_title", new[] { "Strojenie Windows 11", "Windows 11 Tuning", "Windows 11 Optimierung" } },
        { "hero_subtitle", new[] { "Wybierz opcję, odpowiedz na pytania i śledź przebieg w dzienniku. Wersja 7.2 dla Windows 11 25H2.", "Choose an option, answer its questions and follow the progress in the log. Version 7.2 for Windows 11 25H2.", "Wahlen Sie eine Option, beantworten Sie die Fragen und verfolgen Sie den Ablauf im Protokoll. Version 7.2 fur Windows 11 25H2." } },
        { "actions_title", new[] { "Dostępne opcje", "Available options", "Verfugbare Optionen" } },
        { "log_title", new[] { "Dziennik", "Log", "Protokoll" } },
        { "restart_note", new[] { "Wiele zmian działa dopiero po ponownym uruchomieniu systemu.", "Many changes take effect only after a system restart.", "Viele Anderungen werden erst nach einem Neustart wirksam." } },
        { "language_label", new[] { "Język", "Language", "Sprache" } },
        { "run_button", new[] { "Uruchom opcję", "Run option", "Option ausfuhren" } },
        { "restart_button", new[] { "Uruchom ponownie Windows", "Restart Windows", "Windows neu starten" } },
        { "support_button", new[] { "Wesprzyj", "Support", "Unterstutzen" } },
        { "clear_button", new[] { "Wyczyść log", "Clear log", "Log leeren" } },
        { "close_button", new[] { "Zamknij", "Close", "Schliessen" } },
        { "status_ready", new[] { "Gotowe.", "Ready.", "Bereit." } },
        { "status_running", new[] { "Trwa wykonywanie opcji {0}...", "Running option {0}...", "Option {0} wird ausgefuhrt..." } },
        { "status_done", new[] { "Zakończono.", "Finished.", "Abgeschlossen." } },
        { "status_error", new[] { "Wystąpił błąd.", "An error occurred.", "Ein Fehler ist aufgetreten." } },
        { "log_start", new[] { "Opcja {0}: {1} - start", "Option {0}: {1} - start", "Option {0}: {1} - Start" } },
        { "log_end", new[] { "Opcja {0} zakończona", "Option {0} finished", "Option {0} abgeschlossen" } },
        { "select_option_title", new[] { "Brak wyboru", "No selection", "Keine Auswahl" } },
        { "select_option_body", new[] { "Wybierz opcję z listy.", "Select an option from the list.", "Wahlen Sie eine Option aus der Liste." } },
        { "missing_batch_title", new[] { "Brak skryptu", "Script missing", "Skript fehlt" } },
        { "missing_batch_body", new[] { "Nie znaleziono pliku \"TuningWin11 7.2(valmerex).bat\" obok programu.", "The file \"TuningWin11 7.2(valmerex).bat\" was not found next to the program.", "Die Datei \"TuningWin11 7.2(valmerex).bat\" wurde neben dem Programm nicht gefunden." } },
        { "debloat_confirm_title", new[] { "Usuwanie aplikacji", "Remove apps", "Apps entfernen" } },
        { "debloat_confirm_body", new[] { "Usunąć preinstalowane aplikacje Microsoft Store dla wszystkich użytkowników?", "Remove the preinstalled Microsoft Store apps for all users?", "Vorinstallierte Microsoft-Store-Apps fur alle Benutzer entfernen?" } },
        { "debloat_removed", new[] { "[OK] Usunięto: {0}", "[OK] Removed: {0}", "[OK] Entfernt: {0}" } },
        { "debloat_not_installed", new[] { "[INFO] Nie zainstalowano: {0}", "[INFO] Not installed: {0}", "[INFO] Nicht installiert: {0}" } },
        { "debloat_failed", new[] { "[BŁĄD] {0}: {1}", "[ERROR] {0}: {1}", "[FEHLER] {0}: {1}" } },
        { "run_error_title", new[] { "Błąd", "Error", "Fehler" } },
        { "question_title", new[] { "Pytanie", "Question", "Frage" } },
        { "question_godmode", new[] { "Utworzyć GodMode na pulpicie?", "Create GodMode on the desktop?", "GodMode auf dem Desktop erstellen?" } },
        { "question_taskbar_left", new[] { "Wyrównać pasek zadań do lewej?", "Align the taskbar to the left?", "Taskleiste links ausrichten?" } },
        { "question_windows_update", new[] { "Czy chcesz ograniczyć Windows Update?", "Limit Windows Update mechanisms?", "Windows Update einschraenken?" } },
        { "question_delete_downloads", new[] { "Czy usunąć wszystkie pliki z folderu Pobrane?", "Delete all files from the Downloads folder?", "Alle Dateien aus dem Downloads-Ordner loschen?" } },
        { "power_title", new[] { "Tryb zasilania", "Power mode", "Energiemodus" } },
        { "power_prompt", new[] { "Wybierz tryb pracy systemu:", "Choose the system operating mode:", "Systemmodus auswahlen:" } },
        { "power_1", new[] { "Wysoka wydajność", "High performance", "Hochstleistung" } },
        { "power_2", new[] { "Zrównoważony", "Balanced", "Ausbalanciert" } },
        { "power_3", new[] { "Oszczędzanie energii", "Power saver", "Energiesparen" } },
        { "scan_title", new[] { "Skanowanie bezpieczeństwa", "Security scan", "Sicherheitsscan" } },
        { "scan_prompt", new[] { "Wybierz typ skanowania Defendera:", "Choose the Defender scan type:", "Wahlen Sie den Defender-Scantyp:" } },
        { "scan_1", new[] { "Szybkie", "Quick", "Schnell" } },
        { "scan_2", new[] { "Pełne", "Full", "Vollstandig" } },
        { "scan_3", new[] { "Obszary krytyczne", "Critical areas", "Kritische Bereiche" } },
        { "dialog_ok", new[] { "OK", "OK", "OK" } },
        { "dialog_cancel", new[] { "Anuluj", "Cancel", "Abbrechen" } },
        { "restart_confirm_title", new[] { "Restart systemu", "Restart Windows", "Windows neu starten" } },
        { "restart_confirm_body", new[] { "Uruchomić ponownie Windows teraz? Najpierw zapisz otwarte pliki.", "Restart Windows now? Save your open files first.", "Windows jetzt neu starten? Speichern Sie zuerst geoffnete Dateien." } },
        { "restart_log_start", new[] { "Ponowne uruchamianie Windows", "Restarting Windows", "Windows wird neu gestartet" } },
        { "restart_status", new[] { "Trwa ponowne uruchamianie...", "Restarting...", "Neustart lauft..." } },
        { "restart_failed", new[] { "Nie udało się uruchomić shutdown.exe.", "shutdown.exe could not be started.", "shutdown.exe konnte nicht gestartet werden." } },
        { "support_invalid", new[] { "Nieprawidłowy adres strony wsparcia.", "Invalid support address.", "Ungultige Support-Adresse." } },
        { "support_opening", new[] { "Otwieranie strony wsparcia PayPal...", "Opening the PayPal support page...", "PayPal-Supportseite wird geoffnet..." } },
        { "support_error_title", new[] { "Wsparcie", "Support", "Unterstutzung" } },
        { "process_start_failed", new[] { "Nie udało się uruchomić skryptu.", "The script could not be started.", "Das Skript konnte nicht gestartet werden." } },
        { "option_1", new[] { "Backup rejestru i punkt przywracania", "Registry backup and restore point", "Registrierungssicherung und Wiederherstellungspunkt" } },
        { "option_2", new[] { "Optymalizacja systemu i prywatności", "System and privacy tweaks", "System- und Datenschutzoptimierung" } },
        { "option_3", new[] { "Optymalizacja pamięci wirtualnej", "Virtual memory optimization", "Optimierung des virtuellen Speichers" } },
        { "option_4", new[] { "Naprawa systemu (DISM, SFC)", "System repair (DISM, SFC)", "Systemreparatur (DISM, SFC)" } },
        { "option_5", new[] { "Sprawdzenie dysku (CHKDSK)", "Disk check (CHKDSK)", "Datentragerprufung (CHKDSK)" } },
        { "option_6", new[] { "Deep Clean - czyszczenie systemu", "Deep Clean - system cleanup", "Deep Clean - Systembereinigung" } },
        { "option_7", new[] { "Tryb zasilania", "Power mode", "Energiemodus" } },
        { "option_8", new[] { "Usunięcie aplikacji preinstalowanych", "Remove preinstalled apps", "Vorinstallierte Apps entfernen" } },
        { "option_9", new[] { "Biblioteki DirectX Legacy", "DirectX legacy libraries", "DirectX-Legacy-Bibliotheken" } },
        { "option_10", new[] { "Visual C++ Redistributable", "Visual C++ Redistributable", "Visual C++ Redistributable" } },
        { "option_11", new[] { "Skanowanie bezpieczeństwa (Defender + ESET)", "Security scan (Defender + ESET)", "Sicherheitsscan (Defender + ESET)" } },
        { "option_12", new[] { "Optymalizacja sieci", "Network optimization", "Netzwerkoptimierung" } },
        { "option_13", new[] { "Pełne przywrócenie ustawień domyślnych", "Full restore of default settings", "Vollstandige Wiederherstellung der Standardeinstellungen" } },
        { "option_14", new[] { "Debloat - usunięcie aplikacji Microsoft Store (GUI)", "Debloat - remove Microsoft Store apps (GUI)", "Debloat - Microsoft-Store-Apps entfernen (GUI)" } }
    };

    /// <summary>
    /// Returns the text for key in the given language by indexing the key's array with the enum's
    /// integer value. English is 1, so T(AppLanguage.English, "log_title") reads index 1 of {
    /// "Dziennik", "Log", "Protokoll" } and returns "Log". Placeholders come back unformatted, so
    /// callers must still apply string.Format.
    /// </summary>
    public static string T(AppLanguage language, string key)
    {
        string[] values;
        // TryGetValue avoids the KeyNotFoundException that the indexer would throw for an unknown
        // key. A null key still throws ArgumentNullException from the dictionary.
        if (!Texts.TryGetValue(key, out values))
        {
            // An unknown key comes back unchanged, so a misspelt key such as "status_redy" appears
            // on screen as that raw text instead of failing.
            return key;
        }

        // There is no range check here. A language value outside 0 to 2, such as one cast from an
        // arbitrary int, throws IndexOutOfRangeException.
        return values[(int)language];
    }

    /// <summary>
    /// Maps an option Id to its display name by adding the "option_" prefix. For example, id "7"
    /// looks up "option_7" and returns "Power mode" in English.
    /// </summary>
    public static string GetOptionName(AppLanguage language, string id)
    {
        // An Id with no matching entry, such as "15", hits T's fallback and returns the literal
        // "option_15". A null id concatenates as empty and gives "option_".
        return T(language, "option_" + id);
    }
}
