#!/usr/bin/env python3
"""Stand-in for the live-update server that UpdateMainForm/LiveUpdateMgr ask for a newer version.

Usage: python3 update_server.py PORT VERSIONS_FILE

Listens on 127.0.0.1:PORT only (PORT 0 picks a free one) and prints
"listening on http://127.0.0.1:<port>/" when ready. It answers

  GET /update?pid=<product id>&ver=<version>&email=<e-mail>

(the URL format of LiveUpdate.ini, {0} {1} {2}) with an <UpdateResponse> XML document made from
VERSIONS_FILE, and serves the installers it names under /download/<file name>.

VERSIONS_FILE has one version a line: "<version> <installer file> <what's new text>"; the
installer file lies beside VERSIONS_FILE; blank lines and lines starting with '#' are skipped.
Versions compare as numbers, part by part (1.10 > 1.9; missing parts are 0; anything after the
leading digits and dots, such as "+abc", is ignored). When the file has versions newer than ver,
the answer names the newest one's installer in ExeUrl, lists the newer versions (newest first)
in VersionList and their texts in WhatsNewHtml; otherwise it is the "latest" answer: every URL
empty and VersionList empty. NewestVersion is the newest version in the file.
"""
import html
import os
import re
import sys
import xml.etree.ElementTree as ET
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qs, quote, unquote, urlsplit


def version_key(text):
    """The numeric parts of a version, or None when it does not start with a digit."""
    m = re.match(r"\s*(\d+(?:\.\d+)*)", text or "")
    if not m:
        return None
    parts = [int(p) for p in m.group(1).split(".")]
    while len(parts) > 1 and parts[-1] == 0:
        parts.pop()
    return tuple(parts)


def read_versions(path):
    versions = []
    with open(path, encoding="utf-8") as f:
        for number, line in enumerate(f, 1):
            line = line.strip()
            if not line or line.startswith("#"):
                continue
            fields = line.split(None, 2)
            if len(fields) < 2 or version_key(fields[0]) is None:
                raise ValueError(f"{path}:{number}: expected '<version> <installer file> <text>'")
            versions.append((fields[0], fields[1], fields[2] if len(fields) > 2 else ""))
    versions.sort(key=lambda v: version_key(v[0]), reverse=True)
    return versions


def response(versions, client_version, base_url):
    key = version_key(client_version)
    newer = [v for v in versions if version_key(v[0]) > key]
    values = {name: "" for name in ("NewestVersion", "ExeUrl", "ExeTrialUrl", "BuyUrl", "WhatsNewHtml", "RegKeyCode", "Confirm")}
    values["NewestVersion"] = versions[0][0] if versions else client_version
    if newer:
        values["ExeUrl"] = base_url + "/download/" + quote(newer[0][1])
        values["WhatsNewHtml"] = "<html><body>" + "".join(
            f"<h3>{html.escape(v)}</h3><p>{html.escape(text)}</p>" for v, _, text in newer) + "</body></html>"
    root = ET.Element("UpdateResponse")
    for name, value in values.items():
        ET.SubElement(root, name).text = value
    version_list = ET.SubElement(root, "VersionList")
    for v, _, text in newer:
        item = ET.SubElement(version_list, "UpdateVersionItem")
        ET.SubElement(item, "Version").text = v
        ET.SubElement(item, "Text").text = text
    ET.indent(root)
    return b'<?xml version="1.0" encoding="utf-8"?>\n' + ET.tostring(root, encoding="utf-8") + b"\n", bool(newer)


class Handler(BaseHTTPRequestHandler):
    versions_file = ""

    def do_GET(self):
        url = urlsplit(self.path)
        base_url = "http://127.0.0.1:%d" % self.server.server_address[1]
        try:
            versions = read_versions(self.versions_file)
        except (OSError, ValueError) as e:
            return self.answer(500, str(e).encode(), "text/plain")
        if url.path == "/update":
            query = parse_qs(url.query, keep_blank_values=True)
            pid, ver, email = (query.get(k, [""])[0] for k in ("pid", "ver", "email"))
            if version_key(ver) is None:
                return self.answer(400, b"ver must be a version\n", "text/plain")
            body, newer = response(versions, ver, base_url)
            sys.stderr.write(f"update query pid={pid} ver={ver} email={email}: "
                             f"{'newer ' + versions[0][0] if newer else 'latest'}\n")
            return self.answer(200, body, "text/xml; charset=utf-8")
        if url.path.startswith("/download/"):
            name = unquote(url.path[len("/download/"):])
            if name in {v[1] for v in versions} and "/" not in name:
                path = os.path.join(os.path.dirname(os.path.abspath(self.versions_file)), name)
                if os.path.isfile(path):
                    with open(path, "rb") as f:
                        data = f.read()
                    sys.stderr.write(f"download {name} ({len(data)} bytes)\n")
                    return self.answer(200, data, "application/octet-stream")
        return self.answer(404, b"not found\n", "text/plain")

    def answer(self, status, body, content_type):
        self.send_response(status)
        self.send_header("Content-Type", content_type)
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)

    def log_message(self, format, *args):
        pass


def main():
    if len(sys.argv) != 3:
        sys.exit("usage: update_server.py PORT VERSIONS_FILE")
    Handler.versions_file = sys.argv[2]
    read_versions(Handler.versions_file)
    server = ThreadingHTTPServer(("127.0.0.1", int(sys.argv[1])), Handler)
    print("listening on http://127.0.0.1:%d/" % server.server_address[1], flush=True)
    try:
        server.serve_forever()
    except KeyboardInterrupt:
        pass


if __name__ == "__main__":
    main()
