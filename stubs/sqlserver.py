#!/usr/bin/env python3
"""Stand-in for SQL Server, which can't be had here: a TDS server on 127.0.0.1:1433 that hands
each query on to SQLite, holding the tables of the SQL script it is given. Only what the application's
LINQ to SQL queries need. Usage: sqlserver.py SCRIPT"""
import socketserver, sqlite3, struct, sys

COLLATION = bytes([0x09, 0x04, 0xD0, 0x00, 0x34])
TYPES = {int: b"\x26\x04", bool: b"\x68\x01", str: b"\xe7\x40\x1f" + COLLATION}


def token(kind, body):
    return struct.pack("<BH", kind, len(body)) + body


def done(count):
    return struct.pack("<BHHQ", 0xFD, 0x10, 0xC1, count)


# VERSION 10.0 and ENCRYPTION not supported, so LOGIN7 comes unencrypted.
PRELOGIN = bytes([0, 0, 11, 0, 6, 1, 0, 17, 0, 1, 0xFF, 10, 0, 0, 0, 0, 0, 2])
NAME = "sqlserver.py".encode("utf-16le")
LOGIN = (token(0xE3, b"\x07\x05" + COLLATION + b"\x00")
         + token(0xAD, b"\x01\x74\x00\x00\x04" + bytes([len(NAME) // 2]) + NAME + bytes([10, 0, 0, 0]))
         + done(0))


def value(kind, v):
    if v is None:
        return b"\xff\xff" if kind is str else b"\x00"
    if kind is str:
        text = v.encode("utf-16le")
        return struct.pack("<H", len(text)) + text
    return b"\x01" + bytes([v]) if kind is bool else b"\x04" + struct.pack("<i", v)


def rpc(data):
    """sp_executesql: the statement, its declarations, then @p0, @p1... as NVARCHAR or INTN."""
    pos = struct.unpack_from("<I", data)[0] + 6
    params = []
    while pos < len(data):
        n = data[pos]
        name = data[pos + 1:pos + 1 + 2 * n].decode("utf-16le")
        pos += 2 + 2 * n
        if data[pos] == 0xE7:
            size = struct.unpack_from("<H", data, pos + 8)[0]
            params.append((name, data[pos + 10:pos + 10 + size].decode("utf-16le")))
            pos += 10 + size
        else:
            size = data[pos + 2]
            params.append((name, int.from_bytes(data[pos + 3:pos + 3 + size], "little", signed=True)))
            pos += 3 + size
    return params[0][1], {name[1:]: v for name, v in params[2:]}


class Handler(socketserver.StreamRequestHandler):
    def handle(self):
        while True:
            kind, status, data = None, 0, b""
            while not status & 1:
                head = self.rfile.read(8)
                if len(head) < 8:
                    return
                kind, status, length = struct.unpack(">BBH", head[:4])
                data += self.rfile.read(length - 8)
            if kind == 0x12:
                self.send(PRELOGIN)
            elif kind == 0x10:
                self.send(LOGIN)
            elif kind == 0x01:
                self.query(data[struct.unpack_from("<I", data)[0]:].decode("utf-16le"), {})
            elif kind == 0x03:
                self.query(*rpc(data))

    def query(self, sql, params):
        cursor = db.execute(sql, params)
        rows = cursor.fetchall()
        names = [d[0] for d in cursor.description]
        kinds = [next((type(r[i]) for r in rows if r[i] is not None), str) for i in range(len(names))]
        out = struct.pack("<BH", 0x81, len(names))
        for name, kind in zip(names, kinds):
            out += struct.pack("<IH", 0, 1) + TYPES[kind] + bytes([len(name)]) + name.encode("utf-16le")
        for row in rows:
            out += b"\xd1" + b"".join(value(kind, v) for kind, v in zip(kinds, row))
        self.send(out + done(len(rows)))

    def send(self, data):
        chunks = [data[i:i + 4088] for i in range(0, len(data), 4088)]
        for n, chunk in enumerate(chunks):
            last = n == len(chunks) - 1
            self.wfile.write(struct.pack(">BBHHBB", 4, last, len(chunk) + 8, 0, (n + 1) & 255, 0) + chunk)


sqlite3.register_converter("bit", lambda v: bool(int(v)))
db = sqlite3.connect(":memory:", detect_types=sqlite3.PARSE_DECLTYPES, check_same_thread=False)
db.executescript(open(sys.argv[1]).read())
socketserver.ThreadingTCPServer.allow_reuse_address = True
socketserver.ThreadingTCPServer.daemon_threads = True
socketserver.ThreadingTCPServer(("127.0.0.1", 1433), Handler).serve_forever()
