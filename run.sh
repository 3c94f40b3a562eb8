#!/usr/bin/env bash
# Builds and starts the CaltaZo stand-in host with a GPX file (default: the sample in stubs/CaltaZo),
# after installing what it needs and starting the stand-in database. Run it under xvfb-run -a where
# there is no display.
set -euo pipefail
cd "$(dirname "$0")"
export MONO_IOMAP=all
stubs/install.sh
stubs/osmdb/setup.sh
dotnet build stubs/CaltaZo/CaltaZo.csproj -v q -nologo
exec mono stubs/CaltaZo/bin/Debug/net48/CaltaZo.exe "${1:-stubs/CaltaZo/sample.gpx}"
