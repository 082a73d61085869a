#!/usr/bin/env bash
# Builds everything and runs the xunit tests with Mono under Xvfb.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build alvonia.sln -v q -nologo
runner="${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
log=$(mktemp)
xvfb-run -a mono "$runner" tests/bin/Debug/net48/tests.dll -noappdomain | tee "$log"
sed -nE 's/.*Total: ([0-9]+), Errors: ([0-9]+), Failed: ([0-9]+), Skipped: ([0-9]+).*/\1 \2 \3 \4/p' "$log" |
  while read -r total errors failed skipped; do
    echo "xunit: $((total - errors - failed - skipped)) passed, $((errors + failed)) failed, $skipped skipped"
  done
