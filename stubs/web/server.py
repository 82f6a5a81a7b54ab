#!/usr/bin/env python3
"""Stand-in for the game's web services (update list, release notes, torrent mirrors, file hash
list, build files, error-report service). Serves ROOT/<host>/<path> for requests that come
through it as an HTTP proxy or that name their host in the Host header; a request addressed to
the loopback address itself serves ROOT/<path>. Byte ranges are honoured (the torrent web seed
asks for them; WEB_RATE, if set, limits their bytes per second). Every POST is stored as a numbered file in POSTS and answered with "OK".

usage: server.py ROOT POSTS PORT [PORT...]
"""
import http.server, os, re, sys, threading, time, urllib.parse

ROOT, POSTS = sys.argv[1], sys.argv[2]
LOCK = threading.Lock()


class Handler(http.server.BaseHTTPRequestHandler):
    protocol_version = "HTTP/1.1"

    def _path(self):
        url = urllib.parse.urlsplit(self.path)
        host = (url.hostname or self.headers.get("Host", "").split(":")[0]).lower()
        local = host in ("", "localhost", "127.0.0.1")
        return os.path.join(ROOT, *([] if local else [host]), *urllib.parse.unquote(url.path).replace("\\", "/").split("/"))

    def _send(self, code, body, extra=()):
        self.send_response(code)
        for name, value in extra:
            self.send_header(name, value)
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        rate = int(os.environ.get("WEB_RATE", 0)) if code == 206 else 0
        for i in range(0, len(body), rate or len(body) or 1):
            if self.command != "HEAD":
                self.wfile.write(body[i:i + (rate or len(body))])
            time.sleep(1 if rate else 0)

    def do_GET(self):
        path = self._path()
        if not os.path.isfile(path):
            return self._send(404, b"not found")
        with open(path, "rb") as f:
            data = f.read()
        match = re.fullmatch(r"bytes=(\d+)-(\d*)", self.headers.get("Range", ""))
        if not match:
            return self._send(200, data)
        start = int(match.group(1))
        end = int(match.group(2)) if match.group(2) else len(data) - 1
        self._send(206, data[start:end + 1], [("Content-Range", "bytes %d-%d/%d" % (start, end, len(data)))])

    do_HEAD = do_GET

    def do_POST(self):
        body = self.rfile.read(int(self.headers.get("Content-Length", 0)))
        with LOCK:
            os.makedirs(POSTS, exist_ok=True)
            name = os.path.join(POSTS, "%03d.txt" % len(os.listdir(POSTS)))
            with open(name, "wb") as f:
                f.write(("POST %s\n\n" % self.path).encode() + body)
        self._send(200, b"OK")

    def log_message(self, format, *args):
        sys.stderr.write("web: " + (format % args) + "\n")


servers = [http.server.ThreadingHTTPServer(("127.0.0.1", int(port)), Handler) for port in sys.argv[3:]]
for server in servers[1:]:
    threading.Thread(target=server.serve_forever, daemon=True).start()
servers[0].serve_forever()
