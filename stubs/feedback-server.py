#!/usr/bin/env python3
"""Stand-in for the maker's feedback server (that one can't be had): listens on 127.0.0.1 at
the port of the FeedbackUrl setting in BulkADExportTool/App.config and appends each message
posted to it to a file: the first argument, or stubs/feedback-messages.txt."""
import http.server
import os
import sys
import urllib.parse
import xml.etree.ElementTree

here = os.path.dirname(os.path.abspath(__file__))
config = xml.etree.ElementTree.parse(os.path.join(here, "..", "BulkADExportTool", "App.config"))
port = urllib.parse.urlparse(config.find("appSettings/add[@key='FeedbackUrl']").get("value")).port
store = sys.argv[1] if len(sys.argv) > 1 else os.path.join(here, "feedback-messages.txt")


class Handler(http.server.BaseHTTPRequestHandler):
    protocol_version = "HTTP/1.1"

    def do_POST(self):
        body = self.rfile.read(int(self.headers.get("Content-Length", 0))).decode("utf-8", "replace")
        with open(store, "a", encoding="utf-8") as f:
            f.write(body + "\n----\n")
        self.send_response(200)
        self.send_header("Content-Length", "0")
        self.end_headers()


print("feedback stand-in on 127.0.0.1:%d, messages go to %s" % (port, store), flush=True)
http.server.HTTPServer(("127.0.0.1", port), Handler).serve_forever()
