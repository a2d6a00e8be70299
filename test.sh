#!/usr/bin/env bash
# One command: sets up Mono and MariaDB (setup.sh), builds the solution, starts the licence server
# stand-in on the APIUrl of the secure config, runs all tests and stops the stand-in.
set -euo pipefail
cd "$(dirname "$0")"
bash setup.sh
dotnet build ImmediateOrvar.sln
url=$(grep '^APIUrl=' Immediate.Orvar/secure.config | cut -d= -f2-)
mono stubs/LicenceServer/bin/Debug/net48/LicenceServer.exe "$url" > licence-server.log 2>&1 &
server=$!
trap 'kill $server 2>/dev/null || true' EXIT
hostport=${url#*://}; hostport=${hostport%%/*}
for i in $(seq 1 50); do (exec 3<>"/dev/tcp/${hostport%:*}/${hostport#*:}") 2>/dev/null && break; sleep 0.2; done
dotnet test ImmediateOrvar.sln --no-build
