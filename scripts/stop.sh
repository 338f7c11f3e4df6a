#!/usr/bin/env bash
# Stops what scripts/start.sh started.
run="$(cd "$(dirname "$0")/.." && pwd)/run"
for p in nginx fastcgi pavo sqlserver; do
  [ -f "$run/$p.pid" ] && kill "$(cat "$run/$p.pid")" 2>/dev/null; rm -f "$run/$p.pid"
done
exit 0
