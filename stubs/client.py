# Stand-in for the game client's local HTTPS API, run by stubs/serve as a process named LeagueClientUx.
# Writes a lockfile (name:pid:port:token:https) beside its executable, serves HTTPS on 127.0.0.1 with a
# certificate made at its start, and answers a wrong token with 401. Its state comes from the JSON file
# STUB_CLIENT; the answers keep that file's key order, which the program reads by line.
import base64, json, os, secrets, ssl, subprocess, sys, time
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer

folder = os.path.dirname(os.path.abspath(sys.executable))
with open(os.environ["STUB_CLIENT"], encoding="utf-8") as f:
    state = json.load(f)
current = state["currentPage"]
pages = {current["id"]: current}
token = secrets.token_urlsafe(16)

def page(id, posted):  # the layout of a rune page: id line 3, name 9, styles 11 and 23, perks 13-21
    return {"current": True, "isActive": True, "id": id, "isDeletable": True, "isEditable": True,
            "isValid": True, "lastModified": int(time.time() * 1000), "order": 0, "name": posted["name"],
            "isTemporary": False, "primaryStyleId": posted["primaryStyleId"],
            "selectedPerkIds": posted["selectedPerkIds"], "subStyleId": posted["subStyleId"]}

class Handler(BaseHTTPRequestHandler):
    def answer(self, status, obj):
        body = b"" if obj is None else json.dumps(obj, ensure_ascii=False).encode("utf-8")
        self.send_response(status)
        self.send_header("Content-Type", "application/json")
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)

    def route(self):
        global current
        if self.headers.get("Authorization") != "Basic " + base64.b64encode(("riot:" + token).encode()).decode():
            return 401, {"message": "wrong token"}
        length = int(self.headers.get("Content-Length") or 0)
        posted = json.loads(self.rfile.read(length) or "null")
        path, method = self.path, self.command
        if method == "GET" and path == "/lol-summoner/v1/current-summoner":
            return 200, state["summoner"]
        if method == "GET" and path == "/lol-store/v1/wallet":
            return 200, state["wallet"]
        if method == "GET" and path == "/lol-champ-select/v1/session":
            return 200, state["session"]
        if method == "GET" and path == "/lol-matchmaking/v1/ready-check":
            return 200, state["readyCheck"]
        if method == "POST" and path == "/lol-matchmaking/v1/ready-check/accept":
            state["readyCheck"].update(state="Accepted", playerResponse="Accepted")
            return 200, state["readyCheck"]
        if method == "GET" and path == "/lol-perks/v1/currentpage":
            return (200, current) if current else (404, {"message": "no current page"})
        if method == "DELETE" and path.startswith("/lol-perks/v1/pages/"):
            gone = pages.pop(int(path.rsplit("/", 1)[1]), None)
            if gone is None:
                return 404, {"message": "no such page"}
            if gone is current:
                current = None
            return 204, None
        if method == "POST" and path == "/lol-perks/v1/pages":
            current = page(max(pages, default=0) + 1, posted)
            pages[current["id"]] = current
            return 200, current
        return 404, {"message": "not in the stand-in"}

    def do_request(self):
        self.answer(*self.route())

    do_GET = do_POST = do_DELETE = do_request

    def log_request(self, code="-", size="-"):  # only what changes the state
        if self.command != "GET":
            super().log_request(code, size)

cert, key = os.path.join(folder, "cert.pem"), os.path.join(folder, "key.pem")
subprocess.run(["openssl", "req", "-x509", "-newkey", "rsa:2048", "-nodes", "-days", "1", "-subj", "/CN=127.0.0.1",
                "-keyout", key, "-out", cert], check=True, capture_output=True)
context = ssl.SSLContext(ssl.PROTOCOL_TLS_SERVER)
context.load_cert_chain(cert, key)
server = ThreadingHTTPServer(("127.0.0.1", 0), Handler)
server.socket = context.wrap_socket(server.socket, server_side=True)
with open(os.path.join(folder, "lockfile"), "w") as f:
    f.write("LeagueClientUx:%d:%d:%s:https" % (os.getpid(), server.server_port, token))
server.serve_forever()
