#!/usr/bin/env bash
# Stand-in for the app's servers: prepares this machine and starts stubs/Server in the background.
#   bash stubs/server.sh        maps the four host names to 127.0.0.1, makes and trusts a
#                               self-signed certificate for them (once), builds and starts the
#                               server on 127.0.0.1:443 and waits until it answers
#   bash stubs/server.sh stop   stops it
# Settings: APPESCOLA_SERVER_DATA (seed.json and the run-time state; default stubs/Server/data).
set -euo pipefail
here=$(cd "$(dirname "$0")/Server" && pwd)
hosts="api-admin.example watchers-api.example messages-api.example blobs.example"
pidfile="$here/certs/server.pid"

if [ "${1:-}" = "stop" ]; then
  [ -f "$pidfile" ] && kill "$(cat "$pidfile")" 2>/dev/null || true
  rm -f "$pidfile"
  exit 0
fi

as_root() { if [ "$(id -u)" = 0 ]; then "$@"; else sudo "$@"; fi; }

if ! command -v openssl >/dev/null || ! command -v update-ca-certificates >/dev/null || ! command -v curl >/dev/null; then
  as_root apt-get update -qq && as_root apt-get install -y -qq openssl ca-certificates curl >/dev/null
fi

for host in $hosts; do
  grep -qE "^127\.0\.0\.1[[:space:]].*\b$host\b" /etc/hosts || echo "127.0.0.1 $host" | as_root tee -a /etc/hosts >/dev/null
done

mkdir -p "$here/certs"
if [ ! -f "$here/certs/server.crt" ]; then
  san=$(printf 'DNS:%s,' $hosts)
  openssl req -x509 -newkey rsa:2048 -nodes -days 825 -subj "/CN=AppEscola server stand-in" \
    -addext "subjectAltName=${san%,}" -keyout "$here/certs/server.key" -out "$here/certs/server.crt" 2>/dev/null
fi
if ! cmp -s "$here/certs/server.crt" /usr/local/share/ca-certificates/appescola-stand-in.crt; then
  as_root cp "$here/certs/server.crt" /usr/local/share/ca-certificates/appescola-stand-in.crt
  as_root update-ca-certificates >/dev/null 2>&1
fi

if [ -f "$pidfile" ] && kill -0 "$(cat "$pidfile")" 2>/dev/null; then
  exit 0
fi
dotnet build "$here/Server.csproj" -c Release -v q -nologo >/dev/null
cd "$here"
APPESCOLA_SERVER_DATA="${APPESCOLA_SERVER_DATA:-$here/data}" APPESCOLA_SERVER_CERTS="$here/certs" \
  nohup dotnet "$here/bin/Release/net10.0/Server.dll" >"$here/certs/server.log" 2>&1 &
echo $! > "$pidfile"
for _ in $(seq 1 100); do
  if curl -s -o /dev/null https://blobs.example/; then exit 0; fi
  sleep 0.2
done
echo "server did not start; see $here/certs/server.log" >&2
exit 1
