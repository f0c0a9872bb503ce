#!/usr/bin/python3
"""Stands in for an HMI panel (a device running the Interact Xpress runtime) that OfflineHost's
remote list reaches over the network. It listens on one address (several panels can run on
127.0.0.x) and keeps the panel's storage in a folder: Project/ (the .lrp it runs), Drivers/,
Root/ (nk.bin, the firmware image; Root/System is the System folder) and System/ (system.dat,
its settings). Its protocols, as the manager speaks them:

- UDP discovery (6939): "<broadcast message='Core there?' port='N' />" is answered to the sender
  with message 'Core here.' and the core port.
- Core (TCP, 1235): greets with "mun" or "nom", reads one request and sends one reply, "mun"
  coding both with Helper's encoding. project.info reports the newest Project/*.lrp (its name,
  versions and modified date read from its Project.dat and UserAdmin.dat), sys.info the free
  storage in KB and the platform and firmware versions of Root/nk.bin (a WinCE image, read as
  FirmwareBinVer reads it), core.status the other clients, sys.reboot checks the login, applies
  System/system.sql to System/system.dat and reports "reboot".
- FTP (21): the folder, for $OFFLINE$ (the remote startup user) and the --user accounts; '\\' is
  a path separator; SITE XSIZ and SITE XMD5 announce the size and MD5 of the next upload, which
  is refused (the file left as it was) when it does not match. A project sent in part (an .lrp
  of the running project lacking some of its files) keeps the files it lacks.
- HTTP (80): the Xpress web calls (session, login, network and time/date settings as SQL).

Each request served is printed to stdout, one line each; "ready" once every port listens.
"""
import argparse
import glob
import hashlib
import io
import http.server
import logging
import os
import secrets
import socket
import socketserver
import sqlite3
import struct
import tempfile
import threading
import urllib.parse
import xml.etree.ElementTree as ElementTree
import zipfile
from xml.sax.saxutils import quoteattr

from pyftpdlib.authorizers import DummyAuthorizer
from pyftpdlib.filesystems import AbstractedFS
from pyftpdlib.handlers import DTPHandler, FTPHandler
from pyftpdlib.log import config_logging, logger
from pyftpdlib.servers import ThreadedFTPServer

STARTUP = '$OFFLINE$'
ERRORS = {'logon': 'login required', 'startupnoedit': 'startup no edit', 'invalid': 'invalid login',
          'noedit': 'no edit'}


def log(text):
    print(text, flush=True)


def mungle(data):
    """Helper.GetMungledBytes' encoding: byte i XOR (0xA7 + 0x3D * i) mod 256; its own inverse."""
    out = bytearray(data)
    for i in range(len(out)):
        out[i] ^= (0xA7 + 0x3D * i) & 0xFF
    return bytes(out)


def refusal(user, password):
    """None when the account may edit, else why not: logon, startupnoedit, invalid or noedit."""
    if user == STARTUP:
        if password != STARTUP:
            return 'invalid'
        return {'edit': None, 'logon': 'logon', 'noedit': 'startupnoedit'}[args.startup]
    account = accounts.get(user)
    if account is None or account[0] != password:
        return 'invalid'
    return 'noedit' if account[1] == 'noedit' else None


def storage_free_kb():
    if args.storage is None:
        st = os.statvfs(args.folder)
        return st.f_bavail * st.f_frsize // 1024
    used = sum(os.path.getsize(os.path.join(d, f)) for d, _, fs in os.walk(args.folder) for f in fs)
    return max(0, args.storage - used // 1024)


def firmware(path):
    """[platform parts], [firmware parts] of a WinCE image's buildinc.dat, or None."""
    try:
        with open(path, 'rb') as f:
            data = f.read()
        records, romhdr, pos = [], None, 15          # after the signature, start and length
        while True:
            address, length, checksum = struct.unpack_from('<III', data, pos)
            if records and address == 0 and checksum == 0:
                break
            records.append((address, pos + 12, length))
            if length == 84:                        # the ROM header's record
                romhdr = pos + 12
            pos += 12 + length

        def text_at(address):
            for start, offset, length in records:
                if start <= address < start + length:
                    text = data[offset + address - start:]
                    return text[:text.index(b'\0')].decode('latin-1')
            return ''

        nummods, numfiles = struct.unpack_from('<I', data, romhdr + 16)[0], struct.unpack_from('<I', data, romhdr + 48)[0]
        toc = romhdr + 84 + 12 + nummods * 32
        for i in range(numfiles):
            name, load = struct.unpack_from('<II', data, toc + 28 * i + 20)
            if text_at(0x80000000 + name) in ('buildinc.dat', 'buildinc2.dat'):
                lines = text_at(0x80000000 + load).split('\r\n')
                if lines[0] == '[PLATFORM]':
                    platform, firmware_version = lines[1], lines[3]
                else:                               # [TELBEZO-PLATFORM-VERSION]: firmware 1.5
                    parts = lines[1].split('.')
                    platform, firmware_version = '%s.%s.5.%s' % (parts[0], parts[1], parts[3]), '1.5.0.1000'
                return ([int(p) for p in platform.split('.')[:4]], [int(p) for p in firmware_version.split('.')[:4]])
    except (OSError, ValueError, IndexError, struct.error):
        pass
    return None


def project_info():
    attributes = {'hostname': args.hostname, 'name': '', 'projectVer1': '-1', 'projectVer2': '-1', 'modified': ''}
    projects = sorted(glob.glob(os.path.join(args.folder, 'Project', '*.lrp')), key=os.path.getmtime)
    if projects:
        try:
            with zipfile.ZipFile(projects[-1]) as lrp, tempfile.TemporaryDirectory() as work:
                dates = []
                for name in ('Project.dat', 'UserAdmin.dat'):
                    db = sqlite3.connect(lrp.extract(name, work))
                    db.row_factory = sqlite3.Row
                    if name == 'Project.dat':
                        row = db.execute('SELECT * FROM Project;').fetchone()
                        attributes['name'] = row['Name']
                        if row['SystemVersion'] == -1:
                            attributes['projectVer1'], attributes['projectVer2'] = str(row['ProjectVersion1']), str(row['ProjectVersion2'])
                        else:
                            del attributes['projectVer1'], attributes['projectVer2']
                            attributes['systemVersion'], attributes['userVersion'] = str(row['SystemVersion']), str(row['UserVersion'])
                    dates += [r[0] for r in db.execute('SELECT ModifiedDate FROM System;')]
                    db.close()
                attributes['modified'] = max(dates)
        except (OSError, KeyError, TypeError, ValueError, zipfile.BadZipFile, sqlite3.Error) as e:
            log('unreadable project %s: %s' % (projects[-1], e))
    return attributes


def answer(request):
    """The reply to one core request."""
    tag, attrs = request.tag, request.attrib
    if tag == 'project.info':
        attributes = project_info()
    elif tag == 'sys.info':
        attributes = {'stg': str(storage_free_kb())}
        versions = firmware(os.path.join(args.folder, 'Root', 'nk.bin'))
        if versions:
            for kind, parts in zip(('platformVer', 'firmwareVer'), versions):
                for i, part in enumerate(parts):
                    attributes['%s%d' % (kind, i + 1)] = str(part)
    elif tag == 'core.status':
        attributes = {'clients': str(args.designers + args.runtimes), 'designerClient': str(args.designers),
                      'runtimeClients': str(args.runtimes), 'isConnected': '1' if args.runtimes else '0'}
    elif tag == 'sys.reboot':
        why = refusal(attrs.get('username'), attrs.get('password'))
        if why:
            return '<error text="%s" />' % ERRORS[why]
        reboot()
        return '<sys.reboot />'
    else:
        return '<error/>'
    return '<%s %s/>' % (tag, ''.join('%s=%s ' % (k, quoteattr(v)) for k, v in attributes.items()))


def settings_db():
    """System/system.dat: the panel's network and time/date settings, made on first use."""
    db = sqlite3.connect(os.path.join(args.folder, 'System', 'system.dat'))
    if not db.execute("SELECT 1 FROM sqlite_master WHERE name = 'Settings';").fetchone():
        db.execute('CREATE TABLE Settings (Section TEXT, Name TEXT, Value TEXT);')
        for row in (('Network', 'IPAddress', args.address), ('Network', 'SubnetMask', '255.0.0.0'),
                    ('TimeDate', 'TimeZone', 'UTC')):
            db.execute('INSERT INTO Settings (Section, Name, Value) VALUES (?, ?, ?);', row)
        db.commit()
    return db


def settings_sql(section):
    """SQL statements that restore one section of the settings."""
    db = settings_db()
    sql = 'DELETE FROM Settings WHERE Section = %s;\n' % db.execute('SELECT quote(?);', (section,)).fetchone()[0]
    for values in db.execute('SELECT quote(Section), quote(Name), quote(Value) FROM Settings WHERE Section = ?;', (section,)):
        sql += 'INSERT INTO Settings (Section, Name, Value) VALUES (%s);\n' % ', '.join(values)
    db.close()
    return sql


def reboot():
    script = os.path.join(args.folder, 'System', 'system.sql')
    if os.path.exists(script):
        db = settings_db()
        with open(script, encoding='ascii') as f:
            db.executescript(f.read())
        db.commit()
        db.close()
        os.remove(script)
    log('reboot')


class Discovery(socketserver.BaseRequestHandler):
    def handle(self):
        data, sock = self.request
        try:
            request = ElementTree.fromstring(data.decode('ascii'))
        except (UnicodeDecodeError, ElementTree.ParseError):
            return
        if request.get('message') == 'Core there?':
            reply = "<broadcast message='Core here.' port='%d' />" % args.core_port
            sock.sendto(reply.encode('ascii'), (self.client_address[0], int(request.get('port', self.client_address[1]))))
            log('discovery')


class Core(socketserver.BaseRequestHandler):
    def handle(self):
        mun = args.encoding == 'mun'
        self.request.sendall(args.encoding.encode('ascii'))
        data = b''
        while True:
            chunk = self.request.recv(1024)
            if not chunk:
                return
            data += chunk
            text = (mungle(data) if mun else data).decode('utf-8', 'replace')
            if text.rstrip().endswith('/>'):
                break
        try:
            request = ElementTree.fromstring(text)
            reply = answer(request)
            log(request.tag)
        except ElementTree.ParseError:
            reply = '<error/>'
        out = reply.encode('utf-8')
        if mun:
            out = mungle(out)
        self.request.sendall(out)


class PanelFS(AbstractedFS):
    def ftpnorm(self, ftppath):
        return AbstractedFS.ftpnorm(self, ftppath.replace('\\', '/'))


class Upload(DTPHandler):
    def close(self):
        if not self._closed and self.receive and self.transfer_finished and self.file_obj is not None:
            self.file_obj.flush()
            why = self.cmd_channel.check_upload(self.file_obj.name)
            if why:
                self._resp = ('451 %s' % why, logger.info)
                self.transfer_finished = False
        DTPHandler.close(self)


class Ftp(FTPHandler):
    abstracted_fs = PanelFS
    dtp_handler = Upload
    auth_failed_timeout = 0.1
    proto_cmds = dict(FTPHandler.proto_cmds, **{
        'SITE XSIZ': dict(perm=None, auth=True, arg=True, help='Syntax: SITE XSIZ <SP> bytes (size of the next upload).'),
        'SITE XMD5': dict(perm=None, auth=True, arg=True, help='Syntax: SITE XMD5 <SP> md5 (MD5 of the next upload).')})
    expected_size = expected_md5 = previous = None

    def ftp_PASS(self, line):
        why = refusal(self.username, line) if self.username and not self.authenticated else None
        if why in ('logon', 'startupnoedit', 'noedit'):
            self.respond('332 The remote startup user must log on.' if why == 'logon' else '532 No edit permission.')
            self.username = ''
            return
        FTPHandler.ftp_PASS(self, line)

    def ftp_SITE_XSIZ(self, line):
        self.expected_size = int(line)
        self.respond('200 Size noted.')

    def ftp_SITE_XMD5(self, line):
        self.expected_md5 = line.strip().upper()
        self.respond('200 MD5 noted.')

    def ftp_STOR(self, file, mode='w'):
        self.previous = None
        if file.endswith('.lrp') and os.path.isfile(file):
            with open(file, 'rb') as f:
                self.previous = f.read()
        return FTPHandler.ftp_STOR(self, file, mode)

    def check_upload(self, path):
        size, md5, self.expected_size, self.expected_md5 = self.expected_size, self.expected_md5, None, None
        if args.corrupt:                            # a faulty link: the first byte arrives changed
            with open(path, 'r+b') as f:
                first = f.read(1)
                f.seek(0)
                f.write(bytes([first[0] ^ 0xFF]) if first else b'')
        with open(path, 'rb') as f:
            data = f.read()
        if size is not None and len(data) != size:
            return 'Size does not match.'
        if md5 is not None and hashlib.md5(data).hexdigest().upper() != md5:
            return 'MD5 does not match.'
        if self.previous:                           # a project sent in part keeps its other files
            with zipfile.ZipFile(io.BytesIO(self.previous)) as old, zipfile.ZipFile(path, 'a') as new:
                for name in set(old.namelist()) - set(new.namelist()):
                    new.writestr(name, old.read(name))
        log('stored %s' % os.path.relpath(os.path.realpath(path), os.path.realpath(args.folder)))
        return None

    def on_incomplete_file_received(self, file):
        if self.previous:
            with open(file, 'wb') as f:
                f.write(self.previous)
        else:
            os.remove(file)


class Web(http.server.BaseHTTPRequestHandler):
    sessions = {}

    def do_GET(self):
        url = urllib.parse.urlsplit(self.path)
        query = dict(urllib.parse.parse_qsl(url.query))
        sid = query.get('sid')
        status, body = 200, ''
        if url.path == '/xpressweb/session':
            body = secrets.token_hex(8)
            self.sessions[body] = None              # not logged in: the remote startup user
        elif url.path == '/xpressweb/login' and sid in self.sessions:
            if refusal(query.get('user'), query.get('password')):
                status = 401
            else:
                self.sessions[sid] = query.get('user')
        elif url.path in ('/xpressweb/network', '/xpressweb/timedate') and sid in self.sessions:
            if self.sessions[sid] is None and refusal(STARTUP, STARTUP):
                status = 401
            else:
                body = settings_sql('Network' if url.path.endswith('network') else 'TimeDate')
        else:
            status = 404
        data = body.encode('utf-8')
        self.send_response(status)
        self.send_header('Content-Type', 'text/plain; charset=utf-8')
        self.send_header('Content-Length', str(len(data)))
        self.end_headers()
        self.wfile.write(data)
        log('web %s %d' % (url.path, status))

    def log_message(self, format, *values):
        pass


def main():
    global args, accounts
    parser = argparse.ArgumentParser(description='An HMI panel on one address.')
    parser.add_argument('--address', default='127.0.0.2', help='the panel\'s address')
    parser.add_argument('--folder', required=True, help='its storage: Project, Drivers, Root, System')
    parser.add_argument('--hostname', help='the name it reports (default: its address)')
    parser.add_argument('--encoding', choices=('nom', 'mun'), default='nom', help='core protocol coding')
    parser.add_argument('--startup', choices=('edit', 'logon', 'noedit'), default='edit',
                        help='what the remote startup user $OFFLINE$ may do')
    parser.add_argument('--user', action='append', default=[], help='NAME:PASSWORD[:noedit], an account')
    parser.add_argument('--designers', type=int, default=0, help='designer clients connected')
    parser.add_argument('--runtimes', type=int, default=0, help='runtime clients connected')
    parser.add_argument('--storage', type=int, help='storage size in KB (default: the file system\'s free space)')
    parser.add_argument('--corrupt', action='store_true', help='a faulty link: each upload arrives changed')
    parser.add_argument('--core-port', type=int, default=1235)
    parser.add_argument('--udp-port', type=int, default=6939)
    parser.add_argument('--ftp-port', type=int, default=21)
    parser.add_argument('--http-port', type=int, default=80)
    args = parser.parse_args()
    args.hostname = args.hostname or args.address
    accounts = {}
    for account in args.user:
        parts = account.split(':')
        accounts[parts[0]] = (parts[1], parts[2] if len(parts) > 2 else 'edit')

    for name in ('Project', 'Drivers', 'Root', 'System'):
        os.makedirs(os.path.join(args.folder, name), exist_ok=True)
    if not os.path.lexists(os.path.join(args.folder, 'Root', 'System')):
        os.symlink(os.path.join('..', 'System'), os.path.join(args.folder, 'Root', 'System'))

    authorizer = DummyAuthorizer()
    for user, (password, _) in list(accounts.items()) + [(STARTUP, (STARTUP, 'edit'))]:
        authorizer.add_user(user, password, args.folder, perm='elradfmw')
    Ftp.authorizer = authorizer
    config_logging(level=logging.WARNING)
    socketserver.ThreadingTCPServer.allow_reuse_address = True
    http.server.ThreadingHTTPServer.allow_reuse_address = True
    servers = [socketserver.ThreadingUDPServer((args.address, args.udp_port), Discovery),
               socketserver.ThreadingTCPServer((args.address, args.core_port), Core),
               http.server.ThreadingHTTPServer((args.address, args.http_port), Web),
               ThreadedFTPServer((args.address, args.ftp_port), Ftp)]
    for server in servers:
        threading.Thread(target=server.serve_forever, daemon=True).start()
    log('ready')
    threading.Event().wait()                        # runs until it is stopped


if __name__ == '__main__':
    main()
