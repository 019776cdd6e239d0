#!/bin/bash
# Builds everything, starts the stand-in server and runs the tests; prints "N passed, N failed".
source "$(dirname "$0")/env.sh"
cd "$ROOT"
./build.sh || exit 1
ensure_hosts
start_server "$(mktemp -d)" || exit 1
trap 'kill $SERVER_PID 2>/dev/null' EXIT
RUNNER=~/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe
out=$(mktemp)
xvfb-run -a mono "$RUNNER" tests/bin/Debug/Tests.dll -parallel none -noshadow "$@" 2>&1 | tee "$out"
summary=$(grep -E "Total: [0-9]+, Errors: [0-9]+, Failed: [0-9]+" "$out" | tail -1)
total=$(echo "$summary" | sed -E 's/.*Total: ([0-9]+).*/\1/')
failed=$(echo "$summary" | sed -E 's/.*Failed: ([0-9]+).*/\1/')
errors=$(echo "$summary" | sed -E 's/.*Errors: ([0-9]+).*/\1/')
skipped=$(echo "$summary" | sed -E 's/.*Skipped: ([0-9]+).*/\1/')
[ -z "$summary" ] && { echo "0 passed, 1 failed"; exit 1; }
failed=$((failed + errors))
echo "$((total - failed - skipped)) passed, $failed failed"
[ "$failed" -eq 0 ]
