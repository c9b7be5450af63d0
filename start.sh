#!/usr/bin/env bash
# The start: builds, starts the stand-in servers on 127.0.0.1, runs the game's host, and stops the
# servers when the host ends. Arguments go to the host (the number of frames to run).
set -euo pipefail
cd "$(dirname "$0")"
dotnet build stubs/Servers/Servers.csproj -nologo -v q
dotnet build host/Host.csproj -nologo -v q
dotnet stubs/Servers/bin/Debug/net10.0/Servers.dll &
SERVERS=$!
trap 'kill $SERVERS 2>/dev/null; wait $SERVERS 2>/dev/null || true' EXIT
for _ in $(seq 50); do (exec 3<>/dev/tcp/127.0.0.1/9096) 2>/dev/null && break; sleep 0.2; done
dotnet host/bin/Debug/net10.0/Host.dll "$@"
