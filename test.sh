#!/usr/bin/env bash
# Installs what this Debian machine lacks, builds every part, lays out the Windows host stand-in
# (stubs/windows-host.sh) and runs all the tests under Mono and Xvfb.
set -euo pipefail
cd "$(dirname "$0")"
pkgs="mono-complete xvfb firebird3.0-server firebird3.0-utils sqlite3"
if ! dpkg -s $pkgs >/dev/null 2>&1; then
    apt-get update
    DEBIAN_FRONTEND=noninteractive apt-get install -y $pkgs
fi
dotnet build CutLog.slnx
bash stubs/windows-host.sh
export PATH="$PWD/stubs:$PATH" MONO_IOMAP=all
status=0
xvfb-run -a mono build/xunit.console.exe build/CutLog.Tests.dll -noappdomain | tee build/tests.log || status=$?
awk '/Total:/ { gsub(",", ""); printf "tests: %d passed, %d failed\n", $3 - $5 - $7 - $9, $5 + $7 }' build/tests.log
exit $status
