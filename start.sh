#!/usr/bin/env bash
# Builds TuningWin11 GUI and starts it under Mono, with the stand-ins from stubs/ in place.
set -euo pipefail
cd "$(dirname "$0")"
gcc -shared -fPIC -o stubs/libuser32.so stubs/user32.c -lgdiplus
dotnet build src -nologo -v quiet
cp "stubs/TuningWin11 7.2(valmerex).bat" src/bin/Debug/net48/
export PATH="$PWD/stubs:$PATH"
export LD_LIBRARY_PATH="$PWD/stubs${LD_LIBRARY_PATH:+:$LD_LIBRARY_PATH}"
if [ -z "${DISPLAY:-}" ]; then
    exec xvfb-run -a mono src/bin/Debug/net48/TuningWin11_GUI.exe
fi
exec mono src/bin/Debug/net48/TuningWin11_GUI.exe
