#!/usr/bin/env bash
# Builds TuningWin11 GUI and runs its tests under Mono and Xvfb, with the stand-ins from stubs/ in place.
set -euo pipefail
cd "$(dirname "$0")"
gcc -shared -fPIC -o stubs/libuser32.so stubs/user32.c -lgdiplus
export PATH="$PWD/stubs:$PATH"
export LD_LIBRARY_PATH="$PWD/stubs${LD_LIBRARY_PATH:+:$LD_LIBRARY_PATH}"
xvfb-run -a dotnet test tests/TuningWin11_GUI.Tests
