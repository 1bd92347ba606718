#!/usr/bin/env python3
# Developer tool: rewrites the pending list in src/Game.csproj to the src (and stubs) files that do not compile yet.
# It builds, takes out every src file with an error, and builds again until the rest compiles.
# Usage: python3 .ci/pending.py [artifacts-folder]
import os, re, subprocess, sys

root = os.path.dirname(os.path.dirname(os.path.abspath(__file__)))
proj = os.path.join(root, 'src', 'Game.csproj')
art = sys.argv[1] if len(sys.argv) > 1 else '/tmp/pending-build'
always_out = {'BulletExplosionEvent.cs', 'FacebookCallbackEvent.cs'}

def write(pending):
    s = open(proj).read()
    body = ''.join('    <Compile Remove="%s" />\n' % p for p in sorted(pending))
    s = re.sub(r'(    <!-- pending:begin -->\n).*?(    <!-- pending:end -->)', lambda m: m.group(1) + body + m.group(2), s, flags=re.S)
    open(proj, 'w').write(s)

def build():
    r = subprocess.run(['dotnet', 'build', proj, '--artifacts-path', art, '-v', 'q', '-clp:NoSummary', '-nologo'],
                       capture_output=True, text=True)
    errs = set()
    for line in r.stdout.splitlines():
        m = re.match(r'^(.*?)\(\d+,\d+\): error ', line)
        if m:
            errs.add(os.path.normpath(m.group(1)))
    return errs, r.stdout

srcdir = os.path.join(root, 'src')
files = sorted(os.path.relpath(os.path.join(d, f), srcdir) for d, _, fs in os.walk(srcdir)
               if '/bin' not in d and '/obj' not in d for f in fs if f.endswith('.cs'))
pending = set()
while True:
    write(pending)
    errs, out = build()
    if not errs:
        break
    new = set()
    for e in errs:
        rel = os.path.relpath(e, srcdir)
        if rel.startswith('..') and not rel.startswith('../stubs/'):
            print('error outside src:', e)
            print('\n'.join(l for l in out.splitlines() if e in l)[:3000])
            sys.exit(1)
        new.add(rel)
    pending |= new
    print('pending', len(pending), 'of', len(files), flush=True)
print('compiling:', len(files) - len(pending - always_out) - len(always_out & set(files)), 'pending:', len(pending))
