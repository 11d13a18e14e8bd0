#!/usr/bin/env bash
# Creates and starts the database when needed, builds BelvaTra and starts it under Mono on the
# current display. Optional arguments: language number, user name.
set -euo pipefail
cd "$(dirname "$0")"
need=()
command -v mono >/dev/null || need+=(mono-complete)
command -v xdg-open >/dev/null || need+=(xdg-utils)
if [ ${#need[@]} -gt 0 ]; then
    apt-get update
    DEBIAN_FRONTEND=noninteractive apt-get install -y "${need[@]}"
fi
BelvaTra/database/bralerio-db.sh
dotnet build BelvaTra/BelvaTra.csproj
cd BelvaTra/bin/Debug/net48
MONO_IOMAP=all exec mono BelvaTra.exe "$@"
