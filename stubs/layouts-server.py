#!/usr/bin/env python3
"""Stand-in for the layouts server that PhotoSheet's layout import downloads from.

Usage: python3 stubs/layouts-server.py PORT FOLDER
Serves the files of FOLDER by their URL path on 127.0.0.1:PORT (0 takes a free port), 404 for others.
It answers requests sent to a proxy (absolute URL in the request line) and plain ones alike, so the
program reaches it with http_proxy set to the address printed at start.
"""
import http.server
import os
import sys
import urllib.parse


class Handler(http.server.BaseHTTPRequestHandler):
    def do_GET(self):
        path = urllib.parse.urlsplit(self.path).path
        try:
            with open(os.path.join(folder, os.path.normpath(path).lstrip("/")), "rb") as f:
                body = f.read()
        except OSError:
            self.send_error(404)
            return
        self.send_response(200)
        self.send_header("Content-Type", "text/xml")
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)


folder = sys.argv[2]
server = http.server.HTTPServer(("127.0.0.1", int(sys.argv[1])), Handler)
print("http://127.0.0.1:%d/" % server.server_port, flush=True)
server.serve_forever()
