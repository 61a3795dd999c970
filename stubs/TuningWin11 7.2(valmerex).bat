#!/usr/bin/env bash
# Stand-in for the maker's script "TuningWin11 7.2(valmerex).bat" (not in this repository), run by
# stubs/cmd.exe. For --action N (1-13) it prints the header and step lines of that action in Polish,
# worded as MainForm's log translation expects, and branches on the GUI_* answers the window passed.
# It changes nothing on the machine.
here="$(cd "$(dirname "$0")" && pwd)"
action=""
if [ "${1:-}" = "--action" ]; then
    action="${2:-}"
fi

echo "==============================================="
echo " TuningWin11 (valmerex) - Windows 11 25H2 | Wersja 7.2"
echo "==============================================="

case "$action" in
    1)
        echo "Backup rejestru systemowego"
        echo "Tworzenie kopii zapasowej rejestru..."
        echo "[OK]"
        echo "Punkt przywracania systemu (25H2)"
        echo "[OK]"
        ;;
    2)
        echo "Ograniczanie zbednych uslug (SAFE 25H2)"
        echo "Konfigurowanie wymaganych uslug..."
        echo "[OK] Uslugi zostaly skonfigurowane."
        echo "Aplikacje w tle - blokada"
        echo "Windows Feedback Experience - wylaczone"
        echo "Cortana / Bing Search - wylaczone (25H2)"
        echo "Feeds / News / Widgets - wylaczone"
        echo "Klasyczne menu kontekstowe Windows 11"
        if [ "${GUI_GODMODE:-N}" = "T" ]; then
            echo "GodMode: Tak"
        else
            echo "GodMode: Nie"
        fi
        if [ "${GUI_TASKBAR_LEFT:-N}" = "T" ]; then
            echo "Taskbar Left: Tak"
        else
            echo "Taskbar Left: Nie"
        fi
        if [ "${GUI_DISABLE_WINDOWS_UPDATE:-N}" = "T" ]; then
            echo "Windows Update - tryb soft disable (25H2)"
            echo "[OK]"
        else
            echo "Pomijam zmiany dla Windows Update."
        fi
        ;;
    3)
        ram=$(( ($(awk '/^MemTotal:/ { print $2 }' /proc/meminfo) + 524288) / 1048576 ))
        echo "Optymalizacja pamieci wirtualnej"
        echo "Pamiec wirtualna - bezpieczne ustawienia wspierane (25H2)"
        echo "[INFO] Wykryto pamiec RAM: $ram GB"
        if [ "$ram" -ge 16 ]; then
            echo "[INFO] Profil jadra: preferuj RAM dla komponentow jadra"
        else
            echo "[INFO] Profil jadra: domyslne zachowanie jadra"
        fi
        echo "[INFO] Pagefile pozostaje kontrolowany przez system."
        echo "[1/4] Ustawianie polityki jadra pamieci..."
        echo "[2/4] Wlaczanie systemowego zarzadzania pagefile..."
        echo "[3/4] Usuwanie recznej konfiguracji pagefile..."
        echo "[4/4] Wlaczanie kompresji pamieci..."
        echo "[OK] Optymalizacja pamieci wirtualnej zostala zakonczona."
        echo "[UWAGA] Wymagany jest restart systemu."
        ;;
    4)
        echo "[1/2] Naprawa obrazu systemu (DISM /RestoreHealth)..."
        echo "[==========================100.0%==========================]"
        echo "[2/2] Gruntowne skanowanie i naprawa systemu (SFC /scannow)..."
        echo "Zalecany restart systemu."
        ;;
    5)
        echo "Sprawdzanie typu dysku systemowego..."
        echo "Typ systemu plikow: NTFS"
        echo "Nie można zablokować bieżącego dysku."
        echo "CHKDSK: wolumin jest używany przez inny proces."
        echo "Czy chcesz zaplanować sprawdzenie tego woluminu? (T/N) Tak"
        echo "Zalecany restart systemu."
        ;;
    6)
        echo "OPCJA 6 - Deep Clean (SAFE) - Windows 11 25H2"
        echo "Czyszczenie plikow tymczasowych..."
        echo "Czyszczenie pamieci podrecznej Windows Update..."
        echo "Czyszczenie magazynu komponentow..."
        echo "Czyszczenie cache ikon i miniatur..."
        echo "Oproznianie kosza..."
        if [ "${GUI_DELETE_DOWNLOADS:-N}" = "T" ]; then
            echo "Czyszczenie folderu Pobrane..."
        else
            echo "Pomijam Pobrane."
        fi
        echo "Uruchamianie Storage Sense..."
        echo "Opcja 6 - Deep Clean zakonczona poprawnie (Win11 25H2)."
        ;;
    7)
        echo "Wybierz tryb pracy systemu:"
        case "${GUI_POWER_MODE:-}" in
            1) echo "Aktywowanie: High Performance (SCHEME_MIN)..." ;;
            2) echo "Aktywowanie: Zrownowazony (SCHEME_BALANCED)..." ;;
            3) echo "Aktywowanie: Oszczedzanie energii (SCHEME_MAX)..." ;;
            *) echo "Nieprawidlowy wybor."; exit 1 ;;
        esac
        echo "[OK]"
        ;;
    8)
        echo "OPCJA 8 - USUNIECIE APLIKACJI PREINSTALOWANYCH"
        echo "Trwa usuwanie aplikacji systemowych (UWP/MSIX)..."
        echo "Usuwanie aplikacji preinstalowanych zakonczone."
        ;;
    9)
        if [ ! -f "$here/directx/DXSETUP.exe" ]; then
            echo "[Blad] Nie znaleziono pliku DXSETUP.exe w folderze directx."
            echo "Upewnij sie, ze instalator DirectX znajduje sie we wskazanej lokalizacji."
            exit 1
        fi
        echo "Trwa instalacja DirectX... prosze czekac."
        echo "Instalacja DirectX zakonczona pomyslnie."
        ;;
    10)
        echo "Instalacja Visual C++ Redistributable"
        echo "Uruchamianie instalatora Visual C++ Redistributable..."
        echo "Instalacja Visual C++ Redistributable zakonczona."
        ;;
    11)
        echo "Skanowanie systemu (Defender + ESET)"
        echo "Aktualizacja definicji Microsoft Defender..."
        echo "Uruchamianie skanowania Microsoft Defender..."
        case "${GUI_SCAN_TYPE:-}" in
            1) echo "Szybkie: MpCmdRun -Scan -ScanType 1" ;;
            2) echo "Pelne: MpCmdRun -Scan -ScanType 2" ;;
            3) echo "Obszary krytyczne: MpCmdRun -Scan -ScanType 3 -File C:\\Windows\\System32" ;;
            *) echo "Nieprawidlowy wybor."; exit 1 ;;
        esac
        echo "Skanowanie Defender zakonczone."
        echo "Pobieranie ESET Online Scanner..."
        echo "Uruchamianie ESET Online Scanner..."
        echo "Usuwanie pliku instalacyjnego ESET..."
        echo "Opcja 11 - skanowanie bezpieczenstwa zakonczone."
        ;;
    12)
        echo "Uruchamianie zaawansowanej optymalizacji sieci..."
        echo "Przyspieszenie dzialania sieci..."
        echo "[OK] Skrypt PowerShell zakonczyl dzialanie."
        echo "Zmiany wymagaja restartu systemu."
        ;;
    13)
        echo "Przywracanie ustawien fabrycznych"
        echo "Przywracanie planow zasilania i CPU..."
        echo "Reset ustawien sieci..."
        echo "Restartowanie Eksploratora..."
        echo "Full restore zakonczony."
        echo "Zalecany restart systemu."
        ;;
    *)
        echo "Nieprawidlowy wybor."
        exit 1
        ;;
esac
