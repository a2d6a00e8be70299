#!/usr/bin/env bash
# One command: sets up Mono and MariaDB (setup.sh), then builds the solution and runs all tests.
set -euo pipefail
cd "$(dirname "$0")"
bash setup.sh
dotnet test ImmediateOrvar.sln
