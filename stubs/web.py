# Stand-in for the update server and the profile icon server: an HTTP server on 127.0.0.1, reached
# through http_proxy, serving the files of the folder STUB_WEB by the URL's path, whatever the host.
# A path with no file gets a 200 page beginning with <!DOCTYPE html>. Writes its port to the file argv[1].
import os, sys
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import unquote, urlsplit

class Handler(BaseHTTPRequestHandler):
    def do_GET(self):
        path = os.path.join(os.environ["STUB_WEB"], unquote(urlsplit(self.path).path).lstrip("/"))
        body = b"<!DOCTYPE html>\n<html><body>Not here</body></html>\n"
        if os.path.isfile(path):
            with open(path, "rb") as f:
                body = f.read()
        self.send_response(200)
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)

server = ThreadingHTTPServer(("127.0.0.1", 0), Handler)
with open(sys.argv[1], "w") as f:
    f.write(str(server.server_port))
server.serve_forever()
