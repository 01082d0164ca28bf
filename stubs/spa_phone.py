#!/usr/bin/env python3
"""Stand-in SPA phone (a device): serves the phone's web interface on a loopback address, port 80.

GET /admin/spacfg.xml gives the configuration in spa_config.xml beside this file; /admin/reboot
and /admin/resync[?url] are acknowledged; / gives a page. Each request is printed.
Usage: python3 stubs/spa_phone.py [address]   (default 127.0.0.5)
"""
import http.server
import os
import sys

CONFIG = os.path.join(os.path.dirname(os.path.abspath(__file__)), 'spa_config.xml')


class Phone(http.server.BaseHTTPRequestHandler):
    def do_GET(self):
        path = self.path.split('?', 1)[0]
        if path == '/admin/spacfg.xml':
            with open(CONFIG, 'rb') as f:
                self.answer(200, 'text/xml', f.read())
        elif path == '/admin/reboot':
            self.answer(200, 'text/html', b'<html><body>Rebooting...</body></html>')
        elif path == '/admin/resync':
            self.answer(200, 'text/html', b'<html><body>Resyncing...</body></html>')
        elif path == '/':
            self.answer(200, 'text/html', b'<html><body>SPA phone</body></html>')
        else:
            self.answer(404, 'text/html', b'<html><body>Not found</body></html>')

    def answer(self, status, content_type, body):
        self.send_response(status)
        self.send_header('Content-Type', content_type)
        self.send_header('Content-Length', str(len(body)))
        self.end_headers()
        self.wfile.write(body)

    def log_message(self, format, *args):
        print('%s %s' % (self.client_address[0], format % args), flush=True)


if __name__ == '__main__':
    address = sys.argv[1] if len(sys.argv) > 1 else '127.0.0.5'
    server = http.server.ThreadingHTTPServer((address, 80), Phone)
    print('SPA phone listening on %s:80' % address, flush=True)
    server.serve_forever()
