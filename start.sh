#!/bin/bash
# Starts the program the way a user does: the stand-in server first, then the client under Xvfb.
# Usage: ./start.sh [data folder of the stand-in server] [server options, e.g. --version 1.0.1]
source "$(dirname "$0")/env.sh"
ensure_hosts
ensure_printer
start_server "${1:-$ROOT/run/server-data}" "${@:2}" || exit 1
trap 'kill $SERVER_PID 2>/dev/null' EXIT
cd "$APP_DIR"
xvfb-run -a -s "-screen 0 1280x1024x24" mono FENVIVIA.MainApp.exe
