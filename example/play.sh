#!/usr/bin/env bash
# Starts the stand-in music and ads server, then the game's console host with its requests sent
# to it through http_proxy. Options go to the host (--save DIR, --seed N); commands come on stdin.
set -euo pipefail
cd "$(dirname "$0")/.."
port=${PORT:-8099}
dotnet build Evsanor.slnx -v q -nologo > /dev/null
dotnet stubs/MusicServer/bin/Debug/net10.0/MusicServer.dll "$port" > /dev/null &
server=$!
trap 'kill $server 2>/dev/null' EXIT
until (: < /dev/tcp/127.0.0.1/"$port") 2>/dev/null; do sleep 0.1; done
http_proxy=http://127.0.0.1:$port dotnet example/bin/Debug/net10.0/Host.dll "$@"
