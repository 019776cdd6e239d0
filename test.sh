#!/bin/bash
# Builds everything and runs the tests; prints "N passed, N failed".
# Each test class runs in its own runner process against its own fresh stand-in server, so the
# program's process-wide state (singletons, open windows, the server's data) never leaks between jobs.
# Extra arguments go to every runner (e.g. -method Tests.TestletTests.SavedAreasComeBackWhereTheyWereDrawn).
source "$(dirname "$0")/env.sh"
cd "$ROOT"
./build.sh || exit 1
ensure_hosts
ensure_printer >/dev/null 2>&1
RUNNER=~/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe
passed=0; failed=0; failures=$(mktemp)
for file in tests/*Tests.cs; do
  class="Tests.$(basename "$file" .cs)"
  start_server "$(mktemp -d)" || { failed=$((failed + 1)); continue; }
  out=$(mktemp)
  # Into a file, not a pipe: a recognizer a test started may outlive the runner with its output open.
  timeout 1200 xvfb-run -a -s "-screen 0 1920x1080x24" mono "$RUNNER" tests/bin/Debug/Tests.dll -class "$class" -parallel none -noshadow "$@" > "$out" 2>&1
  cat "$out"
  grep -A 12 "\[FAIL\]" "$out" >> "$failures"
  kill -9 $SERVER_PID 2>/dev/null; wait $SERVER_PID 2>/dev/null
  pkill -9 -f AscClientRecognize.exe 2>/dev/null
  summary=$(grep -E "Total: [0-9]+, Errors: [0-9]+, Failed: [0-9]+" "$out" | tail -1)
  if [ -z "$summary" ]; then failed=$((failed + 1)); echo "$class: no summary (runner stopped)" | tee -a "$failures"; continue; fi
  read total errors fails skipped < <(echo "$summary" | sed -E 's/.*Total: ([0-9]+), Errors: ([0-9]+), Failed: ([0-9]+), Skipped: ([0-9]+).*/\1 \2 \3 \4/')
  passed=$((passed + total - fails - skipped)); failed=$((failed + fails + errors))
done
# The failures again at the end, where a cut log still shows them.
cat "$failures"
echo "$passed passed, $failed failed"
[ "$failed" -eq 0 ]
