#!/usr/bin/env bash
# Builds and starts the CaltaZo stand-in host with a GPX file (default: the sample in stubs/CaltaZo),
# after installing what it needs and starting the stand-in database. Run it under xvfb-run -a where
# there is no display.
set -euo pipefail
export MONO_IOMAP=all
# The OSM installation stand-in: the renderer script, its styles and python.exe.
export CALTAZO_OSM_PATH="$PWD/stubs/osm" PATH="$PWD/stubs/osm/bin:$PATH" TEMP=/tmp/caltazo/
mkdir -p "$TEMP" "${XDG_DATA_HOME:-$HOME/.local/share}"
cd "$(dirname "$0")"
stubs/install.sh
stubs/osmdb/setup.sh
dotnet build stubs/CaltaZo/CaltaZo.csproj -v q -nologo
exec mono stubs/CaltaZo/bin/Debug/net48/CaltaZo.exe "${1:-stubs/CaltaZo/sample.gpx}"
