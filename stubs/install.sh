#!/usr/bin/env bash
# Installs, with apt-get, what the build, the host and the stand-ins need: Mono, libgdiplus, Xvfb,
# PostgreSQL with PostGIS, unixODBC with the PostgreSQL driver.
set -euo pipefail
packages="mono-devel libgdiplus xvfb xauth postgresql postgresql-postgis postgresql-postgis-scripts odbc-postgresql unixodbc"
missing=$(for p in $packages; do dpkg -s "$p" >/dev/null 2>&1 || echo "$p"; done)
if [ -n "$missing" ]; then
  export DEBIAN_FRONTEND=noninteractive
  apt-get update -q
  apt-get install -y -q $missing
fi
