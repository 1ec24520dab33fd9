#!/usr/bin/env python3
"""Remakes the 'does not compile yet' part of 002_OpcDaldaNix/LeftOut.props, and the README's list of left-out files.

Builds the library and the LabVIEW part with every file in but the known repeats (the part of the list
kept by hand), leaves out each file that has an error, with its first error as the reason, and builds
again until both build. Run from the project's root: python3 .ci/leftout.py
"""
import os, re, subprocess, sys

PROPS = '002_OpcDaldaNix/LeftOut.props'
PROJECTS = ['002_OpcDaldaNix/Opc.DaldaNix.Advanced.csproj', '001_Opc/Opc.DaldaNix.Client.LabView.csproj']
BEGIN, END = '<!-- BEGIN not-compiling -->', '<!-- END not-compiling -->'
ERROR = re.compile(r'^(?P<file>/[^(]+)\(\d+,\d+\): error (?P<code>CS\d+): (?P<msg>.*?) \[[^\]]*\]$')
root = os.path.abspath('.')
props_dir = os.path.join(root, '002_OpcDaldaNix')


def reason(code, msg):
    m = re.search(r"name '([^']+)'", msg)
    if code in ('CS0246', 'CS0234') and m:
        return 'needs ' + m.group(1)
    return code + ' ' + msg.split(' [/')[0].replace('--', '-')[:140]


def write(left):
    text = open(PROPS).read()
    groups = {}
    for path, why in sorted(left.items()):
        groups.setdefault(why.split(' ')[0] == 'needs', []).append((path, why))
    lines = [BEGIN, '  <ItemGroup Label="does not compile yet">']
    for path, why in sorted(left.items()):
        rel = os.path.relpath(path, props_dir).replace(os.sep, '/')
        why = why.replace('"', "'").replace('<', '(').replace('>', ')').replace('&', 'and')
        lines.append(f'    <Compile Remove="$(MSBuildThisFileDirectory){rel}" Reason="does not compile yet: {why}" />')
    lines += ['  </ItemGroup>', '  ' + END]
    block = '\n'.join(lines)
    if BEGIN in text:
        text = re.sub(re.escape(BEGIN) + '.*?' + re.escape(END), lambda _: block, text, flags=re.S)
    else:
        text = text.replace('</Project>', '  ' + block + '\n</Project>')
    open(PROPS, 'w').write(text)


def build(project):
    out = subprocess.run(['dotnet', 'build', project, '-v', 'q', '-nologo', '-clp:NoSummary'],
                         capture_output=True, text=True).stdout
    errors = {}
    for line in out.splitlines():
        m = ERROR.match(line.strip())
        if m:
            errors.setdefault(os.path.normpath(m.group('file')), (m.group('code'), m.group('msg')))
    if not errors and ' error ' in out:
        sys.exit('build failed without a file to leave out:\n' + out[-3000:])
    return errors


def readme():
    """Lists every left-out file with its reason in README.md, between the markers, from LeftOut.props."""
    items = re.findall(r'Remove="\$\(MSBuildThisFileDirectory\)([^"]+)" Reason="([^"]+)"', open(PROPS).read())
    lines = ['<!-- BEGIN left-out -->', '', '| file | reason |', '| --- | --- |']
    for path, why in sorted(items, key=lambda item: (not item[1].startswith('repeat'), item[0])):
        rel = os.path.normpath(os.path.join('002_OpcDaldaNix', path)).replace(os.sep, '/')
        lines.append(f'| `{rel}` | {why.replace("|", "/")} |')
    lines += ['', '<!-- END left-out -->']
    text = open('README.md').read()
    block = '\n'.join(lines)
    if '<!-- BEGIN left-out -->' in text:
        text = re.sub('<!-- BEGIN left-out -->.*?<!-- END left-out -->', lambda _: block, text, flags=re.S)
    else:
        text = text.rstrip('\n') + '\n\n' + block + '\n'
    open('README.md', 'w').write(text)


left = {}
write(left)
for project in PROJECTS:
    while True:
        errors = build(project)
        print(f'{project}: {len(errors)} files with errors, {len(left)} left out', flush=True)
        if not errors:
            break
        for path, (code, msg) in errors.items():
            left[path] = reason(code, msg)
        write(left)
readme()
