-- Stand-in for an osm2pgsql import (not part of this project): the two tables that the address
-- search queries, in SRID 4326, with a few towns and streets.
CREATE TABLE planet_osm_point (osm_id bigserial PRIMARY KEY, name text, place text, way geometry(Point, 4326));
CREATE TABLE planet_osm_line (osm_id bigserial PRIMARY KEY, name text, highway text, way geometry(LineString, 4326));
GRANT SELECT ON planet_osm_point, planet_osm_line TO osm;

INSERT INTO planet_osm_point (name, place, way) VALUES
  ('Berlin', 'city', ST_SetSRID(ST_MakePoint(13.4050, 52.5200), 4326)),
  ('Bernau bei Berlin', 'town', ST_SetSRID(ST_MakePoint(13.5870, 52.6790), 4326)),
  ('Potsdam', 'city', ST_SetSRID(ST_MakePoint(13.0645, 52.3906), 4326)),
  ('Neustadt', 'town', ST_SetSRID(ST_MakePoint(12.4500, 52.8500), 4326)),
  ('Neustedt', 'village', ST_SetSRID(ST_MakePoint(12.6200, 52.9800), 4326)),
  ('Mitte', 'suburb', ST_SetSRID(ST_MakePoint(13.3900, 52.5170), 4326)),
  ('Berliner Hof', 'farm', ST_SetSRID(ST_MakePoint(13.2000, 52.6000), 4326)),
  ('Seddin', 'hamlet', ST_SetSRID(ST_MakePoint(12.9800, 52.2800), 4326));

INSERT INTO planet_osm_line (name, highway, way) VALUES
  ('Unter den Linden', 'primary', ST_GeomFromText('LINESTRING(13.3777 52.5163, 13.3990 52.5175)', 4326)),
  ('Friedrichstraße', 'secondary', ST_GeomFromText('LINESTRING(13.3889 52.5050, 13.3889 52.5100)', 4326)),
  ('Friedrichstraße', 'secondary', ST_GeomFromText('LINESTRING(13.3889 52.5100, 13.3889 52.5140)', 4326)),
  ('Friedrichstraße', 'secondary', ST_GeomFromText('LINESTRING(13.3880 52.5150, 13.3885 52.5260)', 4326)),
  ('Alexanderstraße', 'tertiary', ST_GeomFromText('LINESTRING(13.4150 52.5200, 13.4200 52.5160)', 4326)),
  ('Karl-Marx-Allee', 'primary', ST_GeomFromText('LINESTRING(13.4180 52.5190, 13.4500 52.5120)', 4326)),
  ('Linienstraße', 'residential', ST_GeomFromText('LINESTRING(13.3950 52.5280, 13.4080 52.5260)', 4326)),
  ('Lindenweg', 'footway', ST_GeomFromText('LINESTRING(13.4000 52.5210, 13.4010 52.5220)', 4326)),
  ('Friedrich-Ebert-Straße', 'primary', ST_GeomFromText('LINESTRING(13.0590 52.3950, 13.0600 52.4050)', 4326));
