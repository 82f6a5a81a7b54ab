#!/usr/bin/env python3
"""Makes a single-file .torrent whose web seed (url-list) is the given address, so a torrent
client downloads the file from the web stand-in with no tracker.

usage: mktorrent.py FILE WEBSEED_URL OUT
"""
import hashlib, os, sys


def bencode(value):
    if isinstance(value, int):
        return b"i%de" % value
    if isinstance(value, str):
        value = value.encode()
    if isinstance(value, bytes):
        return b"%d:%s" % (len(value), value)
    if isinstance(value, list):
        return b"l" + b"".join(map(bencode, value)) + b"e"
    return b"d" + b"".join(bencode(k) + bencode(v) for k, v in sorted(value.items())) + b"e"


path, url, out = sys.argv[1:4]
data = open(path, "rb").read()
piece = 16384
pieces = b"".join(hashlib.sha1(data[i:i + piece]).digest() for i in range(0, len(data), piece))
info = {"name": os.path.basename(path), "length": len(data), "piece length": piece, "pieces": pieces}
with open(out, "wb") as f:
    f.write(bencode({"info": info, "url-list": [url]}))
