#!/usr/bin/env bash
# Creates and starts the database when needed, builds BelvaTra and starts it under Mono on the
# current display. Optional arguments: language number, user name.
set -euo pipefail
cd "$(dirname "$0")"
command -v mono >/dev/null || { apt-get update; DEBIAN_FRONTEND=noninteractive apt-get install -y mono-complete; }
002_BelvaTra/database/bralerio-db.sh
dotnet build 002_BelvaTra/BelvaTra.csproj
cd 002_BelvaTra/bin/Debug/net48
MONO_IOMAP=all exec mono BelvaTra.exe "$@"
