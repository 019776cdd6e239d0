#!/bin/bash
# Starts the program the way a user does: the stand-in server first, then the client under Xvfb.
# Usage: ./start.sh [data folder of the stand-in server] [server options, e.g. --version 1.0.1]
source "$(dirname "$0")/env.sh"
ensure_hosts
ensure_printer
mkdir -p "$ROOT/run"
start_server "${1:-$ROOT/run/server-data}" "${@:2}" || exit 1
trap 'kill -9 $SERVER_PID 2>/dev/null' EXIT
cd "$APP_DIR"
# Under Mono other processes see a managed program as "mono-sgen"; run it under a copy of the runtime
# named after the program, so Program's check for a running copy (by process name) finds the first one.
RUNTIME="$ROOT/run/FENVIVIA.MainApp"; MONO_BIN="$(readlink -f "$(command -v mono)")"
cmp -s "$MONO_BIN" "$RUNTIME" || cp "$MONO_BIN" "$RUNTIME"
xvfb-run -a -s "-screen 0 1920x1080x24" "$RUNTIME" FENVIVIA.MainApp.exe
