#!/usr/bin/env bash
# Stand-in for the osm2pgsql database of an OSM installation (not part of this project): starts
# PostgreSQL, creates the database "osm" with PostGIS, PostGIS's own legacy.sql (the old function
# names X, Y, GeometryFromText, envelope, ...) and fuzzystrmatch (soundex), loads osm.sql (a few
# towns and streets) and sets up the ODBC DSN postgres_osm (unixODBC, odbc-postgresql).
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
version=$(ls /usr/lib/postgresql | sort -n | tail -1)
pg_lsclusters -h | grep -q "^$version main" || pg_createcluster "$version" main
pg_ctlcluster "$version" main start 2>/dev/null || true
for i in $(seq 30); do pg_isready -q -h 127.0.0.1 && break; sleep 1; done
run() { su postgres -c "psql -v ON_ERROR_STOP=1 -q $*"; }
run "-c \"DROP DATABASE IF EXISTS osm\""
run "-c \"DO \\\$\\\$BEGIN IF NOT EXISTS (SELECT FROM pg_roles WHERE rolname = 'osm') THEN CREATE ROLE osm LOGIN PASSWORD 'osm'; END IF; END\\\$\\\$\""
run "-c \"CREATE DATABASE osm OWNER osm\""
run "-d osm -c \"CREATE EXTENSION postgis; CREATE EXTENSION fuzzystrmatch;\""
run "-d osm -f $(ls /usr/share/postgresql/"$version"/contrib/postgis-*/legacy.sql | tail -1)" > /dev/null
run "-d osm -f '$here/osm.sql'"
cat > /etc/odbc.ini <<INI
[postgres_osm]
Description = OSM database (osm2pgsql)
Driver = PostgreSQL Unicode
Servername = 127.0.0.1
Port = 5432
Database = osm
Username = osm
Password = osm
INI
echo "osm database and DSN postgres_osm ready"
