#!/usr/bin/env python3
# Stand-in for Obvolin's update server (the vendor's web server that the auto-updater in
# 001_MeldeNex/src/Setup/AutoUpdater asks for a newer program information file and downloads the
# installer from). It listens on the loopback address 127.0.0.1 only and serves:
#   GET /pad/Obvolin.xml          a PAD information file (XML_DIZ_INFO) announcing --version with
#                                 the change note --changes; its download URL and its
#                                 Application_XML_File_URL point back at this server
#                                 (a query such as ?NoTrack=1 is accepted and logged)
#   GET /dl/<installer file name> the bytes of --installer, with Content-Length, sent at up to
#                                 --rate KB per second like a slow line (0: as fast as it goes)
# Anything else gets 404. Every request is written to stdout.
#
#   python3 stubs/update-server/update_server.py --installer FILE [--port 8765]
#           [--version 2.1.0] [--changes "text"] [--rate KB/s]

import argparse
import os
import sys
import time
import xml.etree.ElementTree as ET
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import urlsplit

PAD_PATH = "/pad/Obvolin.xml"


def build_pad(base_url, version, changes, installer_name):
	"""The newer information file, in the format UpdateManifest reads."""
	root = ET.Element("XML_DIZ_INFO")
	support = ET.SubElement(ET.SubElement(root, "Company_Info"), "Support_Info")
	ET.SubElement(support, "Support_Email").text = "support@vendor.example"
	program = ET.SubElement(root, "Program_Info")
	ET.SubElement(program, "Program_Name").text = "Obvolin"
	ET.SubElement(program, "Program_Version").text = version
	ET.SubElement(program, "Program_Change_Info").text = changes
	web = ET.SubElement(root, "Web_Info")
	urls = ET.SubElement(web, "Application_URLs")
	ET.SubElement(urls, "Application_XML_File_URL").text = base_url + PAD_PATH
	downloads = ET.SubElement(web, "Download_URLs")
	ET.SubElement(downloads, "Primary_Download_URL").text = base_url + "/dl/" + installer_name
	for name in ("Secondary_Download_URL", "Additional_Download_URL_1", "Additional_Download_URL_2"):
		ET.SubElement(downloads, name)
	return ET.tostring(root, encoding="utf-8", xml_declaration=True)


def main():
	parser = argparse.ArgumentParser(description="Stand-in Obvolin update server on 127.0.0.1")
	parser.add_argument("--installer", required=True, help="file served as the update download")
	parser.add_argument("--port", type=int, default=8765)
	parser.add_argument("--version", default="2.1.0", help="version announced in the PAD file")
	parser.add_argument("--changes", default="Faster tracing; axis export fixed.",
		help="Program_Change_Info of the announced version")
	parser.add_argument("--rate", type=int, default=0, help="download speed in KB per second (0: unlimited)")
	args = parser.parse_args()

	installer = os.path.abspath(args.installer)
	installer_name = os.path.basename(installer)
	base_url = "http://127.0.0.1:%d" % args.port
	pad = build_pad(base_url, args.version, args.changes, installer_name)

	class Handler(BaseHTTPRequestHandler):
		def do_GET(self):
			path = urlsplit(self.path).path
			if path == PAD_PATH:
				self.send_body(pad, "text/xml; charset=utf-8")
			elif path == "/dl/" + installer_name:
				with open(installer, "rb") as f:
					self.send_body(f.read(), "application/octet-stream", args.rate)
			else:
				self.send_error(404)

		def send_body(self, body, content_type, rate=0):
			self.send_response(200)
			self.send_header("Content-Type", content_type)
			self.send_header("Content-Length", str(len(body)))
			self.end_headers()
			if rate <= 0:
				self.wfile.write(body)
				return
			# A tenth of the rate every tenth of a second
			chunk = max(1, rate * 1024 // 10)
			for start in range(0, len(body), chunk):
				self.wfile.write(body[start:start + chunk])
				self.wfile.flush()
				time.sleep(0.1)

		def log_message(self, fmt, *log_args):
			sys.stdout.write("%s %s\n" % (self.address_string(), fmt % log_args))
			sys.stdout.flush()

	server = ThreadingHTTPServer(("127.0.0.1", args.port), Handler)
	sys.stdout.write("Serving Obvolin %s on %s%s\n" % (args.version, base_url, PAD_PATH))
	sys.stdout.flush()
	try:
		server.serve_forever()
	except KeyboardInterrupt:
		pass
	finally:
		server.server_close()


if __name__ == "__main__":
	main()
