#!/usr/bin/env bash
# Builds the solution and runs all tests on a Debian machine, installing what is missing.
set -euo pipefail
cd "$(dirname "$0")"

need=()
command -v mono >/dev/null || need+=(mono-complete)
command -v xvfb-run >/dev/null || need+=(xvfb xauth)
command -v fop >/dev/null || need+=(fop)
command -v pdftotext >/dev/null || need+=(poppler-utils)
if [ ${#need[@]} -gt 0 ]; then
    apt-get update
    DEBIAN_FRONTEND=noninteractive apt-get install -y "${need[@]}"
fi

BelvaTra/database/bralerio-db.sh

export MONO_IOMAP=all
xvfb-run -a dotnet test BelvaTra.slnx
