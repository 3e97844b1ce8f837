#!/usr/bin/env bash
# The start on this machine: builds and starts the service stand-in on 127.0.0.1 (port
# LANTETOR_STANDIN_PORT, default 5080) and the Android host with LANTETOR_SERVICE_ADDRESS pointing
# at it (and LANTETOR_NETWORK_PROBE_ADDRESS at 127.0.0.1); the host's arguments are passed on
# (--portrait, --screen WxHxD, --data FOLDER) and its commands come from standard input. The
# stand-in is stopped when the host ends.
set -euo pipefail
cd "$(dirname "$0")/../.."
port="${LANTETOR_STANDIN_PORT:-5080}"

dotnet build stubs/ServiceStandIn -v q -nologo >&2
dotnet build stubs/AndroidHost -v q -nologo >&2

dotnet stubs/ServiceStandIn/bin/Debug/net10.0/ServiceStandIn.dll "$port" &
service=$!
trap 'kill "$service" 2>/dev/null || true' EXIT

# Wait until the stand-in takes connections.
for _ in $(seq 100); do
    if (exec 3<>"/dev/tcp/127.0.0.1/$port") 2>/dev/null; then
        break
    fi
    kill -0 "$service" 2>/dev/null || { echo "the service stand-in did not start" >&2; exit 1; }
    sleep 0.2
done

LANTETOR_SERVICE_ADDRESS="http://127.0.0.1:$port" LANTETOR_NETWORK_PROBE_ADDRESS=127.0.0.1 dotnet stubs/AndroidHost/bin/Debug/net10.0/AndroidHost.dll "$@"
