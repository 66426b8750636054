#!/usr/bin/env bash
# Starts the lock service stand-in, then the app on the device stand-in with the settings that
# point it at this machine; device commands come from standard input.
#   DEVICE_HOME  the phone's personal folder: database and preferences (default /tmp/jalmeVio-device)
#   DATA         the stand-in server's data file (default: a copy of stubs/Server/data.json in DEVICE_HOME)
#   PORT         the stand-in server's port (default 5080)
#   JALMEVIO_API_KEY  the request signing key the app and the server share (default: a new random one)
set -euo pipefail
cd "$(dirname "$0")/.."
DEVICE_HOME="${DEVICE_HOME:-/tmp/jalmeVio-device}"
DATA="${DATA:-$DEVICE_HOME/server-data.json}"
PORT="${PORT:-5080}"
export JALMEVIO_API_KEY="${JALMEVIO_API_KEY:-$(head -c 32 /dev/urandom | base64)}"
dotnet build stubs/Device -nologo -v q >&2
dotnet build stubs/Server -nologo -v q >&2
mkdir -p "$DEVICE_HOME"
[ -f "$DATA" ] || cp stubs/Server/data.json "$DATA"
dotnet stubs/Server/bin/Debug/net8.0/Server.dll "$DATA" "$PORT" >&2 &
SERVER=$!
trap 'kill $SERVER' EXIT
until (exec 3<>"/dev/tcp/127.0.0.1/$PORT") 2>/dev/null; do sleep 0.2; done
HOME="$DEVICE_HOME" JALMEVIO_API_URL="http://127.0.0.1:$PORT/api/" HTTP_PROXY="http://127.0.0.1:$PORT" \
    dotnet stubs/Device/bin/Debug/net8.0/Device.dll
