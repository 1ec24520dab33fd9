#!/usr/bin/env python3
# Stand-in for the OPC Classic gateway executable that OpcGatewayProcess
# (002_OpcDaldaNix/src/Server/Classic/OpcGatewayProcess.cs) starts as "<path> -p <pid>": no gateway ships with the
# project. Written from the protocol that class speaks: one JSON message per line on stdin, one reply per line on
# stdout; a reply holding "error" is a failure. It keeps the state of the server it was asked to start, refuses a
# second start and a stop with no server, and ends when stdin closes or the process named by -p is gone. There is no
# COM here, so no COM server is wrapped and nothing listens at the listener URL.
import json
import os
import sys
import threading
import time
from urllib.parse import urlparse

server = None


def start_server(request):
    global server
    if server is not None:
        return {"error": "a server is already started at " + server["listenerUrl"]}
    url = request.get("listenerUrl")
    if not isinstance(url, str) or not urlparse(url).scheme or not urlparse(url).hostname:
        return {"error": "the listener URL is not an absolute URL: " + json.dumps(url)}
    limits = request.get("limits")
    if not isinstance(limits, dict):
        return {"error": "the limits are missing"}
    credentials = request.get("credentials")
    server = {
        "listenerUrl": url,
        "username": credentials.get("username") if isinstance(credentials, dict) else None,
        "limits": limits,
        "options": request.get("options") or {},
    }
    return {"result": {"listenerUrl": url}}


def stop_server(request):
    global server
    if server is None:
        return {"error": "no server is started"}
    url = server["listenerUrl"]
    server = None
    return {"result": {"listenerUrl": url}}


METHODS = {"StartServer": start_server, "StopServer": stop_server}


def answer(line):
    try:
        request = json.loads(line)
    except ValueError as error:
        return {"error": "the request is not JSON: " + str(error)}
    if not isinstance(request, dict):
        return {"error": "the request is not a JSON object"}
    method = METHODS.get(request.get("method"))
    if method is None:
        return {"error": "unknown method: " + json.dumps(request.get("method"))}
    return method(request)


def watch_parent(pid):
    # The gateway lives no longer than the process that started it.
    while True:
        try:
            os.kill(pid, 0)
        except ProcessLookupError:
            os._exit(0)
        except PermissionError:
            pass
        time.sleep(1)


def main(args):
    if len(args) != 2 or args[0] != "-p" or not args[1].isdigit():
        sys.stderr.write("usage: opc-gateway.py -p <pid>\n")
        return 2
    threading.Thread(target=watch_parent, args=(int(args[1]),), daemon=True).start()
    for line in sys.stdin:
        if not line.strip():
            continue
        sys.stdout.write(json.dumps(answer(line)) + "\n")
        sys.stdout.flush()
    return 0


if __name__ == "__main__":
    sys.exit(main(sys.argv[1:]))
