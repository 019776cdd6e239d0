# Shared settings for build.sh, test.sh, start.sh and .ci/run (sourced, not run).
export DESKTOP_SESSION=kde MONO_IOMAP=all DOTNET_CLI_TELEMETRY_OPTOUT=1 DOTNET_NOLOGO=1
ROOT="$(cd "$(dirname "${BASH_SOURCE[0]}")" && pwd)"
APP_DIR="$ROOT/FENVIVIA/bin/Debug"
SERVER_EXE="$ROOT/stubs/server/bin/Debug/StubServer.exe"
HOST_NAMES="www update khd pc tmpl rclsj rcldtk rcldtksc zylc syck kssj xsk gk"

# Every server name of App.config, for area1 and area2, points at this machine.
ensure_hosts() {
  local names="" n a
  for a in area1 area2; do for n in $HOST_NAMES; do names="$names $n.$a.com"; done; done
  grep -q "khd.area2.com" /etc/hosts || echo "127.0.0.1$names" >> /etc/hosts
}

# Starts the stand-in server on a data folder (default: a fresh temp folder); extra args go to it.
start_server() {
  local data="${1:-$(mktemp -d)}"; shift || true
  mono "$SERVER_EXE" "$data" "$@" > "$data.server.log" 2>&1 &
  SERVER_PID=$!
  for i in $(seq 1 50); do
    kill -0 $SERVER_PID 2>/dev/null || break
    curl -s -o /dev/null http://update.area1.com/update/version.xml && return 0; sleep 0.2
  done
  echo "stand-in server did not start (see $data.server.log)" >&2; return 1
}

# The printer (HOSTS.md 9): cupsd running and a default CUPS PDF printer "PDF" (each job a PDF in ~/PDF).
ensure_printer() {
  # lpstat -r exits 0 either way; its words tell.
  lpstat -r 2>/dev/null | grep -q "is running" || cupsd || return 1
  for i in $(seq 1 50); do lpstat -r 2>/dev/null | grep -q "is running" && break; sleep 0.2; done
  lpstat -p PDF >/dev/null 2>&1 || lpadmin -p PDF -v cups-pdf:/ -m lsb/usr/cups-pdf/CUPS-PDF_opt.ppd -E 2>/dev/null
  lpadmin -d PDF
}
