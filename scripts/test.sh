#!/usr/bin/env bash
# Builds everything, starts the app and the stand-ins on a new test database (run/test.db) and an
# X display for the WinForms test, then runs the tests. Everything it started is stopped at the end.
set -euo pipefail
root=$(cd "$(dirname "$0")/.." && pwd)
cd "$root"
scripts/stop.sh
mkdir -p run && rm -f run/test.db
trap 'scripts/stop.sh; [ -n "${xvfb:-}" ] && kill "$xvfb" 2>/dev/null; true' EXIT
SQL_DB="$root/run/test.db" scripts/start.sh
if [ -z "${DISPLAY:-}" ]; then
  Xvfb :97 -screen 0 1024x768x24 -nolisten tcp >run/xvfb.log 2>&1 & xvfb=$!
  export DISPLAY=:97
  sleep 1
fi
dotnet test tests/ZalsaTix.Tests/ZalsaTix.Tests.csproj --logger "console;verbosity=normal"
