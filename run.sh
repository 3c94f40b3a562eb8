#!/usr/bin/env bash
# Builds and starts the CaltaZo stand-in host with a GPX file (default: the sample in stubs/CaltaZo),
# after installing what it needs and starting the stand-in database. Run it under xvfb-run -a where
# there is no display.
set -euo pipefail
export MONO_IOMAP=all
# The OSM installation stand-in: the renderer script, its styles and python.exe.
export CALTAZO_OSM_PATH="$PWD/stubs/osm" PATH="$PWD/stubs/osm/bin:$PATH" TEMP=/tmp/caltazo/
mkdir -p "$TEMP" "${XDG_DATA_HOME:-$HOME/.local/share}"
# TalnoVio's elevation cache, and the map server stand-in on port 8480 (TileServerConfiguration.xml).
export CALTAZO_SRTM_CACHE=/tmp/caltazo/srtm
mkdir -p "$CALTAZO_SRTM_CACHE"
cd "$(dirname "$0")"
stubs/install.sh
stubs/osmdb/setup.sh
dotnet build stubs/CaltaZo/CaltaZo.csproj -v q -nologo
dotnet build stubs/MapServer/MapServer.csproj -v q -nologo
mono stubs/MapServer/bin/Debug/net48/MapServer.exe 8480 > /tmp/caltazo/mapserver.log 2>&1 &
exec mono stubs/CaltaZo/bin/Debug/net48/CaltaZo.exe "${1:-stubs/CaltaZo/sample.gpx}"
