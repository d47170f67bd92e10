#!/usr/bin/python3
# Stand-in for TORRITIX's update server and FTP server (the real ones cannot be reached here).
# HTTP :80  POST /App/getLastVer (form field appname) answers
#           <ROOT><LAST><VERSION>v</VERSION><SETUPFILE>f</SETUPFILE></LAST></ROOT>
#           for the newest setup file held for that product (an empty <ROOT/> when none).
# FTP  :21  account "<FTP_USER>" (AppUpdate) lists and downloads the setup files;
#           account "FTP_USER_PLACEHOLDER" (DiagnosticClass, S6Prot) uploads into uploads/.
#           Downloads are slowed to about RATE bytes a second so the progress bar can be seen.
# Data folder (argument 1, else $TORRITIX_SERVER_DATA, else /tmp/torritix-server):
#   updates/<product>_<version>.exe   setup files, e.g. updates/TORRITIX_1.0.1.0.exe
#   uploads/                          files uploaded by the diagnostics account
import os
import re
import sys
import threading
import urllib.parse
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer

from pyftpdlib.authorizers import DummyAuthorizer
from pyftpdlib.filesystems import AbstractedFS
from pyftpdlib.handlers import FTPHandler, ThrottledDTPHandler
from pyftpdlib.servers import FTPServer

DATA = sys.argv[1] if len(sys.argv) > 1 else os.environ.get("TORRITIX_SERVER_DATA", "/tmp/torritix-server")
UPDATES = os.path.join(DATA, "updates")
UPLOADS = os.path.join(DATA, "uploads")
RATE = 1024


def last_setup(product):
    best = None
    for name in os.listdir(UPDATES):
        m = re.fullmatch(re.escape(product) + r"_(\d+(?:\.\d+){1,3})\.exe", name)
        if m:
            version = tuple(int(p) for p in m.group(1).split("."))
            if best is None or version > best[0]:
                best = (version, m.group(1), name)
    return best


class UpdateHandler(BaseHTTPRequestHandler):
    def do_POST(self):
        if self.path != "/App/getLastVer":
            self.send_error(404)
            return
        body = self.rfile.read(int(self.headers.get("Content-Length", 0))).decode()
        product = urllib.parse.parse_qs(body).get("appname", [""])[0]
        best = last_setup(product)
        xml = "<ROOT/>" if best is None else \
            "<ROOT><LAST><VERSION>%s</VERSION><SETUPFILE>%s</SETUPFILE></LAST></ROOT>" % best[1:]
        data = xml.encode()
        self.send_response(200)
        self.send_header("Content-Type", "text/xml; charset=utf-8")
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)


class NumericGroupFS(AbstractedFS):
    # AppUpdate's listing pattern wants the group as a number
    def get_group_by_gid(self, gid):
        return gid


class SlowDTPHandler(ThrottledDTPHandler):
    write_limit = RATE


def main():
    os.makedirs(UPDATES, exist_ok=True)
    os.makedirs(UPLOADS, exist_ok=True)
    authorizer = DummyAuthorizer()
    authorizer.add_user("<FTP_USER>", "<FTP_PASSWORD>", UPDATES, perm="elr")
    authorizer.add_user("FTP_USER_PLACEHOLDER", "FTP_PASSWORD_PLACEHOLDER", UPLOADS, perm="elw")
    handler = FTPHandler
    handler.authorizer = authorizer
    handler.abstracted_fs = NumericGroupFS
    handler.dtp_handler = SlowDTPHandler
    http = ThreadingHTTPServer(("0.0.0.0", 80), UpdateHandler)
    threading.Thread(target=http.serve_forever, daemon=True).start()
    FTPServer(("0.0.0.0", 21), handler).serve_forever()


if __name__ == "__main__":
    main()
