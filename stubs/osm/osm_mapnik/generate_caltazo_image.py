#!/usr/bin/env python3
# Stand-in for the Mapnik renderer script of an OSM installation (not part of this project; Mapnik
# is a renderer). Same arguments: "west, south, east, north" width height image "projection" style.
# Writes a PNG of the asked size drawn from the request: the style's ground colour and a grid
# every 1000 units of the projection, with label marks for the *_text styles, which are drawn on
# the colour 255,255,250 that the OSM provider turns transparent. Errors go to stderr. Paths come
# as the provider builds them for Windows, so a backslash in them separates folders.
import os
import struct
import sys
import time
import zlib


def png(path, width, height, rows):
    def chunk(kind, data):
        return struct.pack(">I", len(data)) + kind + data + struct.pack(">I", zlib.crc32(kind + data) & 0xffffffff)
    raw = b"".join(b"\0" + bytes(row) for row in rows)
    with open(path, "wb") as f:
        f.write(b"\x89PNG\r\n\x1a\n" + chunk(b"IHDR", struct.pack(">IIBBBBB", width, height, 8, 2, 0, 0, 0))
                + chunk(b"IDAT", zlib.compress(raw, 6)) + chunk(b"IEND", b""))


def main(argv):
    if len(argv) != 7:
        print("usage: generate_caltazo_image.py \"west, south, east, north\" width height image \"projection\" style", file=sys.stderr)
        return 2
    bbox, width, height, image, projection, style = argv[1], int(argv[2]), int(argv[3]), argv[4], argv[5], argv[6]
    image, style = image.replace("\\", "/"), style.replace("\\", "/")
    if not os.path.isfile(style):
        print("Mapnik: style file not found: " + style, file=sys.stderr)
        return 1
    west, south, east, north = (float(v) for v in bbox.split(","))
    if east <= west or north <= south or width <= 0 or height <= 0:
        print("Mapnik: empty bounding box " + bbox, file=sys.stderr)
        return 1
    time.sleep(float(os.environ.get("CALTAZO_RENDER_DELAY", "0")))
    text = style.endswith("_text.xml")
    ground = (255, 255, 250) if text else ((242, 239, 233) if os.path.basename(style) == "osm.xml" else (224, 238, 214))
    line = (60, 60, 60) if text else (170, 170, 200)
    rows = [bytearray(ground * width) for _ in range(height)]
    step = 1000.0
    cols = [int((k * step - west) / (east - west) * width) for k in range(int(west // step) + 1, int(east // step) + 1)]
    lines = [int((north - k * step) / (north - south) * height) for k in range(int(south // step) + 1, int(north // step) + 1)]
    for y in range(height):
        for x in cols:
            if 0 <= x < width and (not text or y % 8 < 2):
                rows[y][3 * x:3 * x + 3] = bytes(line)
    for y in lines:
        if 0 <= y < height:
            for x in range(width):
                if not text or x % 8 < 2:
                    rows[y][3 * x:3 * x + 3] = bytes(line)
    png(image, width, height, rows)
    print("rendered %dx%d %s with %s (%s)" % (width, height, bbox, style, projection))
    return 0


if __name__ == "__main__":
    sys.exit(main(sys.argv))
