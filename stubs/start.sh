#!/usr/bin/env bash
# Starts the app as a person would: prepares the machine and starts the server stand-in, then the
# head (the phone's stand-in) in this terminal; the server stops when the head ends.
# Settings: APPESCOLA_DATA (the head's data folder; default ~/.appescola),
# APPESCOLA_NOTIFICATIONS=off (this device does not let the app notify).
set -euo pipefail
cd "$(dirname "$0")/.."
bash stubs/server.sh
trap 'bash stubs/server.sh stop' EXIT
dotnet run --project stubs/Head
