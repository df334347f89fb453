#!/usr/bin/env python3
"""STAND-IN for Microsoft SQL Server (which can't be had on this machine).

A small SQL Server for loopback use: it speaks the part of TDS 7.4 that Mono's SqlClient uses
(pre-login, login, SQL batches, sp_executesql calls, transactions) and runs the T-SQL it is
sent on SQLite files, one file per database name in a data folder. A database named in the SQL
(Other.dbo.Table) is attached by its name. Standard library only.

    python3 tds_server.py PORT DATA_DIR
"""
import datetime
import os
import re
import socketserver
import sqlite3
import struct
import sys

DATA_DIR = '.'

# ---------------------------------------------------------------- T-SQL on SQLite

TOKEN_RE = re.compile(r"""
    (?P<ws>\s+)
  | (?P<lc>--[^\n]*)
  | (?P<bc>/\*.*?\*/)
  | (?P<str>[Nn]?'(?:[^']|'')*')
  | (?P<br>\[[^\]]*\])
  | (?P<qi>"[^"]*")
  | (?P<num>\d+(?:\.\d+)?)
  | (?P<var>@@?\w+)
  | (?P<id>[A-Za-z_#][\w$#]*)
  | (?P<op><>|!=|<=|>=|\|\||.)
""", re.S | re.X)

STATEMENT_START = {'select', 'insert', 'update', 'delete', 'create', 'alter', 'exec', 'execute',
                   'truncate', 'if', 'begin', 'end', 'else', 'drop', 'declare', 'set', 'commit',
                   'rollback', 'return', 'print'}


class Tok:
    __slots__ = ('kind', 'text')

    def __init__(self, kind, text):
        self.kind, self.text = kind, text

    @property
    def low(self):
        return self.text.lower() if self.kind == 'id' else None


class SqlError(Exception):
    pass


def tokenize(sql):
    return [Tok(m.lastgroup, m.group()) for m in TOKEN_RE.finditer(sql)
            if m.lastgroup not in ('ws', 'lc', 'bc')]


def ident(tok):
    """Bare name of an identifier token."""
    if tok.kind in ('br', 'qi'):
        return tok.text[1:-1]
    return tok.text


def parse_block(toks, i, stop_at_end):
    """Parses statements until the end of the tokens, or until END when stop_at_end."""
    nodes = []
    while i < len(toks):
        t = toks[i]
        if t.text == ';':
            i += 1
            continue
        if t.low in ('end', 'else'):
            if stop_at_end and t.low == 'end':
                return nodes, i + 1
            raise SqlError("Incorrect syntax near '%s'." % t.text)
        node, i = parse_statement(toks, i)
        nodes.append(node)
    if stop_at_end:
        raise SqlError("Incorrect syntax: BEGIN without END.")
    return nodes, i


def parse_statement(toks, i):
    t = toks[i]
    if t.low == 'if':
        j, depth = i + 1, 0
        while j < len(toks):
            if toks[j].text == '(':
                depth += 1
            elif toks[j].text == ')':
                depth -= 1
            elif depth == 0 and toks[j].low in STATEMENT_START:
                break
            j += 1
        cond = toks[i + 1:j]
        if j >= len(toks):
            raise SqlError("Incorrect syntax near 'if'.")
        then, j = parse_statement(toks, j)
        other = None
        while j < len(toks) and toks[j].text == ';':
            j += 1
        if j < len(toks) and toks[j].low == 'else':
            other, j = parse_statement(toks, j + 1)
        return ('if', cond, then, other), j
    if t.low == 'begin' and not (i + 1 < len(toks) and toks[i + 1].low in ('tran', 'transaction')):
        nodes, j = parse_block(toks, i + 1, True)
        return ('block', nodes), j
    kind = t.low
    j, depth, case_depth = i + 1, 0, 0
    seen_source = False
    while j < len(toks):
        x = toks[j]
        if x.text == '(':
            depth += 1
        elif x.text == ')':
            depth -= 1
        elif x.text == ';' and depth == 0:
            break
        elif x.low == 'case':
            case_depth += 1
        elif x.low == 'end' and case_depth > 0:
            case_depth -= 1
        elif depth == 0 and x.low in ('values', 'select') and kind == 'insert' and not seen_source:
            seen_source = True
        elif depth == 0 and case_depth == 0 and x.low in STATEMENT_START:
            prev = toks[j - 1].low
            continues = ((x.low == 'select' and prev in ('union', 'all', 'except', 'intersect'))
                         or (x.low == 'set' and kind == 'update')
                         or (x.low in ('drop', 'set') and kind == 'alter')
                         or (x.low in ('tran', 'transaction')))
            if not continues:
                break
        j += 1
    return ('sql', toks[i:j]), j


class Session:
    """One TDS connection: its own SQLite connection on the login's database."""

    def __init__(self, database):
        self.database = database or 'master'
        self.conn = sqlite3.connect(db_path(self.database), timeout=30, isolation_level=None,
                                    detect_types=sqlite3.PARSE_DECLTYPES, check_same_thread=False)
        self.conn.execute('PRAGMA journal_mode=WAL')
        self.conn.create_function('getdate', 0, lambda: datetime.datetime.now().strftime('%Y-%m-%d %H:%M:%S.%f')[:-3])
        self.conn.create_function('object_id', 1, lambda n: None if n is None else n.split('.')[-1].strip('[]"'))
        self.conn.execute("""CREATE TEMP VIEW sysobjects AS SELECT name, name AS id,
            CASE type WHEN 'table' THEN 'U' ELSE 'V' END AS xtype FROM main.sqlite_master
            WHERE type IN ('table', 'view')""")
        self.attached = set()

    def close(self):
        self.conn.close()

    # --- transactions
    def begin(self):
        if not self.conn.in_transaction:
            self.conn.execute('BEGIN')

    def commit(self):
        if self.conn.in_transaction:
            self.conn.execute('COMMIT')

    def rollback(self):
        if self.conn.in_transaction:
            self.conn.execute('ROLLBACK')

    # --- execution
    def run_batch(self, sql, params=None):
        """Runs a T-SQL batch. Returns a list of results: ('rows', columns, rows) or
        ('count', curcmd, n). Raises SqlError on the first failing statement."""
        results = []
        try:
            nodes, _ = parse_block(tokenize(sql), 0, False)
            for node in nodes:
                self.run_node(node, params or {}, results)
        except SqlError:
            raise
        except Exception as e:  # sqlite3 errors, and T-SQL this server can't read
            raise SqlError('%s: %s' % (type(e).__name__, e))
        return results

    def run_node(self, node, params, results):
        if node[0] == 'block':
            for n in node[1]:
                self.run_node(n, params, results)
        elif node[0] == 'if':
            cond = 'SELECT CASE WHEN (%s) THEN 1 ELSE 0 END' % self.translate(node[1])
            if self.conn.execute(cond, params).fetchone()[0]:
                self.run_node(node[2], params, results)
            elif node[3] is not None:
                self.run_node(node[3], params, results)
        else:
            self.run_sql(node[1], params, results)

    def run_sql(self, toks, params, results):
        words = [t.low for t in toks[:3]]
        first = words[0]
        if first == 'create' and words[1] == 'table':
            self.conn.execute(self.create_table(toks))
        elif first == 'alter' and words[1] == 'table' and self.alter_default(toks):
            pass
        elif first in ('exec', 'execute'):
            self.exec_proc(toks)
        elif first == 'truncate':
            table = self.translate(toks[2:])
            self.conn.execute('DELETE FROM %s' % table)
            if self.conn.execute("SELECT 1 FROM sqlite_master WHERE name='sqlite_sequence'").fetchone():
                self.conn.execute('DELETE FROM sqlite_sequence WHERE name=?', (ident(toks[-1]),))
        elif first in ('begin', 'commit', 'rollback'):
            {'begin': self.begin, 'commit': self.commit, 'rollback': self.rollback}[first]()
        else:
            cur = self.conn.execute(self.translate(toks), params)
            if cur.description is not None:
                rows = cur.fetchall()
                results.append(('rows', [d[0] for d in cur.description], rows))
            else:
                results.append(('count', {'insert': 0xC3, 'delete': 0xC4, 'update': 0xC5}.get(first, 0xC1),
                                max(cur.rowcount, 0)))

    def translate(self, toks):
        """T-SQL tokens to SQLite text."""
        out = []
        depth = 0
        tops = []  # (depth, n) of SELECT TOP waiting for their LIMIT
        i = 0
        while i < len(toks):
            t = toks[i]
            low = t.low
            nxt = toks[i + 1] if i + 1 < len(toks) else None
            # Other.dbo.Table and Other..Table: attach the other database
            if t.kind in ('id', 'br') and nxt is not None and nxt.text == '.' and i + 2 < len(toks):
                if toks[i + 2].text == '.' or (ident(toks[i + 2]).lower() == 'dbo' and i + 3 < len(toks) and toks[i + 3].text == '.'):
                    if ident(t).lower() != 'dbo':
                        self.attach(ident(t))
                        out.append('"%s".' % ident(t))
                        i += 3 if toks[i + 2].text == '.' else 4
                        continue
                if ident(t).lower() in ('dbo', 'sys'):
                    i += 2
                    continue
            if low == 'top' and out and out[-1].lower() in ('select', 'distinct'):
                if nxt is not None and nxt.text == '(':
                    tops.append((depth, toks[i + 2].text))
                    i += 4
                else:
                    tops.append((depth, nxt.text))
                    i += 2
                continue
            if t.text == '(':
                depth += 1
            elif t.text == ')':
                while tops and tops[-1][0] == depth:
                    out.append('LIMIT %s' % tops.pop()[1])
                depth -= 1
            if t.kind == 'str':
                out.append(t.text[1:] if t.text[0] in 'Nn' else t.text)
            elif t.kind == 'br':
                out.append('"%s"' % t.text[1:-1].replace('"', '""'))
            elif low == 'isnull':
                out.append('ifnull')
            elif low == 'len':
                out.append('length')
            else:
                out.append(t.text)
            i += 1
        while tops:
            out.append('LIMIT %s' % tops.pop()[1])
        return ' '.join(out).replace(' . ', '.').replace('. ', '.').replace(' .', '.')

    def attach(self, name):
        if name.lower() in self.attached or name.lower() in ('main', 'temp', self.database.lower()):
            return
        self.conn.execute('ATTACH DATABASE ? AS "%s"' % name, (db_path(name),))
        self.attached.add(name.lower())

    def create_table(self, toks):
        """CREATE TABLE in T-SQL to SQLite: IDENTITY becomes INTEGER PRIMARY KEY AUTOINCREMENT,
        storage options go, text columns compare without case as in SQL Server."""
        open_at = next(k for k, t in enumerate(toks) if t.text == '(')
        name = self.translate(toks[2:open_at])
        parts, depth, cur = [], 0, []
        for t in toks[open_at + 1:]:
            if t.text == '(':
                depth += 1
            elif t.text == ')':
                if depth == 0:
                    break
                depth -= 1
            if t.text == ',' and depth == 0:
                parts.append(cur)
                cur = []
            else:
                cur.append(t)
        parts.append(cur)
        has_identity = any(any(t.low == 'identity' for t in p) for p in parts)
        defs = []
        for p in parts:
            if not p:
                continue
            if p[0].low in ('constraint', 'primary', 'unique'):
                if has_identity and any(t.low == 'primary' for t in p):
                    continue
                defs.append(self.translate(strip_options(p)))
                continue
            col = '"%s"' % ident(p[0])
            typ = ident(p[1]).lower()
            k = 2
            args = ''
            if k < len(p) and p[k].text == '(':
                close = next(m for m in range(k, len(p)) if p[m].text == ')')
                inner = ''.join(t.text for t in p[k + 1:close])
                args = '' if inner.lower() == 'max' else '(%s)' % inner
                k = close + 1
            rest = p[k:]
            if any(t.low == 'identity' for t in rest):
                defs.append('%s INTEGER PRIMARY KEY AUTOINCREMENT' % col)
                continue
            collate = ' COLLATE NOCASE' if 'char' in typ or 'text' in typ else ''
            defs.append(('%s %s%s%s %s' % (col, typ, args, collate, self.translate(rest))).rstrip())
        return 'CREATE TABLE %s (%s)' % (name, ', '.join(defs))

    def alter_default(self, toks):
        """ALTER TABLE t ADD CONSTRAINT c DEFAULT (v) FOR col: SQLite can't add a default to a
        column, so the table is built again with it."""
        lows = [t.low for t in toks]
        if 'default' not in lows or 'for' not in lows:
            return False
        d, f = lows.index('default'), len(lows) - 1 - lows[::-1].index('for')
        table = ident([t for t in toks[2:lows.index('add')] if t.text != '.'][-1])
        expr = self.translate(toks[d + 1:f])
        col = ident(toks[f + 1])
        sql = self.conn.execute("SELECT sql FROM sqlite_master WHERE type='table' AND name=?", (table,)).fetchone()
        if sql is None:
            raise SqlError("Invalid object name '%s'." % table)
        new_sql, n = re.subn(r'("%s" [^,()]*(?:\([^)]*\))?)' % re.escape(col), lambda m: m.group(1) + ' DEFAULT %s' % expr,
                             sql[0], count=1)
        if n == 0:
            raise SqlError("Invalid column name '%s'." % col)
        self.conn.execute('ALTER TABLE "%s" RENAME TO "%s__old"' % (table, table))
        self.conn.execute(new_sql)
        self.conn.execute('INSERT INTO "%s" SELECT * FROM "%s__old"' % (table, table))
        self.conn.execute('DROP TABLE "%s__old"' % table)
        return True

    def exec_proc(self, toks):
        name = ident([t for t in toks[1:4] if t.text != '.' and ident(t).lower() != 'sys'][0]).lower()
        if name != 'sp_addextendedproperty':
            raise SqlError("Could not find stored procedure '%s'." % name)
        args, k = {}, 1
        while k < len(toks):
            if toks[k].kind == 'var' and k + 2 < len(toks) and toks[k + 1].text == '=':
                v = toks[k + 2].text
                args[toks[k].text[1:].lower()] = v[2:-1] if v[:1] in 'Nn' and v[1:2] == "'" else v.strip("'")
                k += 3
            else:
                k += 1
        self.conn.execute('CREATE TABLE IF NOT EXISTS sys_extended_properties (name, value, level0type, level0name, '
                          'level1type, level1name, level2type, level2name)')
        keys = ['name', 'value', 'level0type', 'level0name', 'level1type', 'level1name', 'level2type', 'level2name']
        self.conn.execute('INSERT INTO sys_extended_properties VALUES (?,?,?,?,?,?,?,?)', [args.get(x) for x in keys])


def strip_options(toks):
    """Drops CLUSTERED, WITH (...) and ON [filegroup] from a table constraint."""
    out, k = [], 0
    while k < len(toks):
        t = toks[k]
        if t.low in ('clustered', 'nonclustered'):
            k += 1
        elif t.low == 'with' and k + 1 < len(toks) and toks[k + 1].text == '(':
            depth = 0
            while k < len(toks):
                depth += toks[k].text == '('
                depth -= toks[k].text == ')'
                k += 1
                if depth == 0 and toks[k - 1].text == ')':
                    break
        elif t.low in ('on', 'textimage_on'):
            k += 2
        else:
            out.append(t)
            k += 1
    return out


def db_path(name):
    return os.path.join(DATA_DIR, re.sub(r'[^\w-]', '_', name) + '.db')


def _parse_datetime(b):
    s = b.decode()
    for fmt in ('%Y-%m-%d %H:%M:%S.%f', '%Y-%m-%d %H:%M:%S', '%Y-%m-%dT%H:%M:%S.%f', '%Y-%m-%dT%H:%M:%S', '%Y-%m-%d'):
        try:
            return datetime.datetime.strptime(s, fmt)
        except ValueError:
            pass
    return s


sqlite3.register_converter('datetime', _parse_datetime)
sqlite3.register_converter('bit', lambda b: b not in (b'0', b'', b'False', b'false'))

# ---------------------------------------------------------------- TDS

COLLATION = bytes([0x09, 0x04, 0xD0, 0x00, 0x34])


def b_varchar(s):
    b = s.encode('utf-16-le')
    return bytes([len(s)]) + b


def us_varchar(s):
    return struct.pack('<H', len(s)) + s.encode('utf-16-le')


def env_change(kind, new, old):
    body = bytes([kind]) + new + old
    return b'\xE3' + struct.pack('<H', len(body)) + body


def done(status=0, curcmd=0, count=0, token=0xFD):
    return bytes([token]) + struct.pack('<HHQ', status, curcmd, count)


def error_token(message, number=50000):
    body = (struct.pack('<iBB', number, 1, 16) + us_varchar(message) + b_varchar('sqlstandin')
            + b_varchar('') + struct.pack('<i', 1))
    return b'\xAA' + struct.pack('<H', len(body)) + body


def column_kind(values):
    vals = [v for v in values if v is not None]
    if vals and all(isinstance(v, bool) for v in vals):
        return 'bit'
    if vals and all(isinstance(v, int) and not isinstance(v, bool) for v in vals):
        return 'int' if all(-2 ** 31 <= v < 2 ** 31 for v in vals) else 'bigint'
    if vals and all(isinstance(v, (int, float)) and not isinstance(v, bool) for v in vals):
        return 'float'
    if vals and all(isinstance(v, datetime.datetime) for v in vals):
        return 'datetime'
    return 'nvarchar'


def as_text(v):
    if isinstance(v, bool):
        return '1' if v else '0'
    if isinstance(v, datetime.datetime):
        return v.strftime('%Y-%m-%d %H:%M:%S.%f')[:-3]
    return str(v)


def result_set(columns, rows):
    kinds = [column_kind([r[c] for r in rows]) for c in range(len(columns))]
    long_text = [k == 'nvarchar' and any(r[c] is not None and len(as_text(r[c])) > 4000 for r in rows)
                 for c, k in enumerate(kinds)]
    meta = bytearray(b'\x81' + struct.pack('<H', len(columns)))
    for c, (name, kind) in enumerate(zip(columns, kinds)):
        meta += struct.pack('<IH', 0, 0x0001)
        if kind == 'bit':
            meta += b'\x68\x01'
        elif kind in ('int', 'bigint'):
            meta += b'\x26' + bytes([4 if kind == 'int' else 8])
        elif kind == 'float':
            meta += b'\x6D\x08'
        elif kind == 'datetime':
            meta += b'\x6F\x08'
        else:
            meta += b'\xE7' + struct.pack('<H', 0xFFFF if long_text[c] else 8000) + COLLATION
        meta += b_varchar(name or '')
    out = bytearray(meta)
    for r in rows:
        out += b'\xD1'
        for c, kind in enumerate(kinds):
            v = r[c]
            if kind == 'bit':
                out += b'\x00' if v is None else b'\x01' + bytes([1 if v else 0])
            elif kind in ('int', 'bigint'):
                out += b'\x00' if v is None else (b'\x04' + struct.pack('<i', v) if kind == 'int' else b'\x08' + struct.pack('<q', v))
            elif kind == 'float':
                out += b'\x00' if v is None else b'\x08' + struct.pack('<d', float(v))
            elif kind == 'datetime':
                if v is None:
                    out += b'\x00'
                else:
                    days = (v.date() - datetime.date(1900, 1, 1)).days
                    secs = v.hour * 3600 + v.minute * 60 + v.second + v.microsecond / 1e6
                    out += b'\x08' + struct.pack('<iI', days, int(round(secs * 300)))
            elif long_text[c]:
                if v is None:
                    out += b'\xFF' * 8
                else:
                    data = as_text(v).encode('utf-16-le')
                    out += struct.pack('<QI', len(data), len(data)) + data + b'\x00\x00\x00\x00'
            else:
                if v is None:
                    out += b'\xFF\xFF'
                else:
                    data = as_text(v).encode('utf-16-le')
                    out += struct.pack('<H', len(data)) + data
    return bytes(out)


def results_tokens(results, in_proc):
    out = bytearray()
    token = 0xFF if in_proc else 0xFD
    for kind, a, b in results:
        if kind == 'rows':
            out += result_set(a, b)
            out += done(0x01 | 0x10, 0xC1, len(b), token)
        else:
            out += done(0x01 | 0x10, a, b, token)
    return out


class Reader:
    def __init__(self, data, pos=0):
        self.data, self.pos = data, pos

    def take(self, n):
        b = self.data[self.pos:self.pos + n]
        self.pos += n
        return b

    def u8(self):
        return self.take(1)[0]

    def u16(self):
        return struct.unpack('<H', self.take(2))[0]

    def u32(self):
        return struct.unpack('<I', self.take(4))[0]

    def skip_all_headers(self):
        self.pos += struct.unpack('<I', self.data[self.pos:self.pos + 4])[0]

    def param_value(self):
        """TYPE_INFO then the value of an RPC parameter."""
        t = self.u8()
        if t in (0x26, 0x68, 0x6D, 0x6F):
            self.u8()
            n = self.u8()
            if n == 0:
                return None
            raw = self.take(n)
            if t == 0x26:
                return int.from_bytes(raw, 'little', signed=True)
            if t == 0x68:
                return raw[0] != 0
            if t == 0x6D:
                return struct.unpack('<d' if n == 8 else '<f', raw)[0]
            days, ticks = struct.unpack('<iI', raw) if n == 8 else struct.unpack('<HH', raw)
            if n == 4:
                ticks *= 60 * 300
            return datetime.datetime(1900, 1, 1) + datetime.timedelta(days=days, seconds=ticks / 300)
        if t in (0xE7, 0xA7, 0xEF, 0xAF):
            maxlen = self.u16()
            self.take(5)
            if maxlen == 0xFFFF:
                total = struct.unpack('<Q', self.take(8))[0]
                if total == 0xFFFFFFFFFFFFFFFF:
                    return None
                raw = bytearray()
                while True:
                    n = self.u32()
                    if n == 0:
                        break
                    raw += self.take(n)
            else:
                n = self.u16()
                if n == 0xFFFF:
                    return None
                raw = self.take(n)
            if t in (0xE7, 0xEF):
                return bytes(raw).decode('utf-16-le')
            return bytes(raw).decode('cp1252')
        raise SqlError('Parameter type 0x%02X is not supported by this server.' % t)


class Handler(socketserver.BaseRequestHandler):
    def setup(self):
        self.session = None
        self.packet_id = 0

    def recv_exact(self, n):
        buf = bytearray()
        while len(buf) < n:
            chunk = self.request.recv(n - len(buf))
            if not chunk:
                raise EOFError
            buf += chunk
        return bytes(buf)

    def read_message(self):
        data, first_status = bytearray(), None
        while True:
            hdr = self.recv_exact(8)
            typ, status, length = hdr[0], hdr[1], struct.unpack('>H', hdr[2:4])[0]
            if first_status is None:
                first_status = status
            data += self.recv_exact(length - 8)
            if status & 0x01:
                return typ, first_status, bytes(data)

    def send(self, payload):
        size = 4096 - 8
        chunks = [payload[k:k + size] for k in range(0, len(payload), size)] or [b'']
        for n, chunk in enumerate(chunks):
            self.packet_id = (self.packet_id + 1) % 256
            last = n == len(chunks) - 1
            hdr = struct.pack('>BBHHBB', 0x04, 1 if last else 0, len(chunk) + 8, 0, self.packet_id, 0)
            self.request.sendall(hdr + chunk)

    def handle(self):
        try:
            while True:
                typ, status, data = self.read_message()
                if status & 0x08 and self.session is not None:  # pooled connection reset
                    self.session.rollback()
                if typ == 0x12:
                    self.prelogin()
                elif typ == 0x10:
                    self.login(data)
                elif typ == 0x01:
                    r = Reader(data)
                    r.skip_all_headers()
                    tokens, err = self.batch(data[r.pos:].decode('utf-16-le'), None, False)
                    self.send(err + done(0x02) if err is not None else bytes(tokens) + done())
                elif typ == 0x03:
                    self.rpc(data)
                elif typ == 0x0E:
                    self.transaction(data)
                elif typ == 0x06:
                    self.send(done(0x20))
                else:
                    self.send(error_token('Unsupported TDS message 0x%02X.' % typ) + done(0x02))
        except (EOFError, ConnectionError, OSError):
            pass
        finally:
            if self.session is not None:
                self.session.close()

    def prelogin(self):
        opts = [(0, bytes([14, 0, 0x0F, 0xA0, 0, 0])), (1, b'\x02'), (2, b'\x00'), (3, b'\x00' * 4), (4, b'\x00')]
        head, body = bytearray(), bytearray()
        offset = len(opts) * 5 + 1
        for kind, value in opts:
            head += struct.pack('>BHH', kind, offset + len(body), len(value))
            body += value
        self.send(bytes(head) + b'\xFF' + bytes(body))

    def login(self, data):
        off, n = struct.unpack('<HH', data[68:72])
        database = data[off:off + n * 2].decode('utf-16-le')
        try:
            self.session = Session(database)
        except sqlite3.Error as e:
            self.send(error_token('Cannot open database "%s": %s' % (database, e), 4060) + done(0x02))
            return
        ack_body = b'\x01' + bytes([0x74, 0x00, 0x00, 0x04]) + b_varchar('Microsoft SQL Server') + bytes([14, 0, 0x0F, 0xA0])
        out = (env_change(1, b_varchar(self.session.database), b_varchar('master'))
               + env_change(7, bytes([5]) + COLLATION, b'\x00')
               + b'\xAD' + struct.pack('<H', len(ack_body)) + ack_body
               + env_change(4, b_varchar('4096'), b_varchar('4096'))
               + done())
        self.send(out)

    def batch(self, sql, params, in_proc):
        try:
            results = self.session.run_batch(sql, params)
        except SqlError as e:
            sys.stderr.write('sqlserver stand-in: %s\n--- in:\n%s\n' % (e, sql))
            return None, error_token(str(e))
        return results_tokens(results, in_proc), None

    def rpc(self, data):
        r = Reader(data)
        r.skip_all_headers()
        n = r.u16()
        name = {10: 'sp_executesql'}.get(r.u16(), '?') if n == 0xFFFF else r.take(n * 2).decode('utf-16-le')
        r.u16()
        values = []
        try:
            while r.pos < len(data) and data[r.pos] not in (0x80, 0xFF):
                pname = r.take(r.u8() * 2).decode('utf-16-le')
                r.u8()
                values.append((pname, r.param_value()))
            if name.lower() != 'sp_executesql':
                raise SqlError("Could not find stored procedure '%s'." % name)
        except SqlError as e:
            self.send(error_token(str(e)) + done(0x02, token=0xFE))
            return
        params = {p.lstrip('@'): v for p, v in values[2:]}
        tokens, err = self.batch(values[0][1], params, True)
        if err is not None:
            self.send(err + done(0x02, 0xE0, 0, 0xFE))
        else:
            self.send(bytes(tokens) + b'\x79' + struct.pack('<i', 0) + done(0, 0xE0, 0, 0xFE))

    def transaction(self, data):
        r = Reader(data)
        r.skip_all_headers()
        request = r.u16()
        descriptor = struct.pack('<Q', id(self.session) & 0xFFFFFFFFFFFF)
        try:
            if request == 5:
                self.session.begin()
                self.send(env_change(8, bytes([8]) + descriptor, b'\x00') + done())
            elif request in (7, 8):
                (self.session.commit if request == 7 else self.session.rollback)()
                self.send(env_change(9 if request == 7 else 10, b'\x00', bytes([8]) + descriptor) + done())
            else:
                self.send(error_token('Unsupported transaction request %d.' % request) + done(0x02))
        except sqlite3.Error as e:
            self.send(error_token(str(e)) + done(0x02))


class Server(socketserver.ThreadingTCPServer):
    allow_reuse_address = True
    daemon_threads = True


def main():
    global DATA_DIR
    if len(sys.argv) != 3:
        sys.exit('usage: tds_server.py PORT DATA_DIR')
    DATA_DIR = sys.argv[2]
    os.makedirs(DATA_DIR, exist_ok=True)
    with Server(('127.0.0.1', int(sys.argv[1])), Handler) as server:
        server.serve_forever()


if __name__ == '__main__':
    main()
