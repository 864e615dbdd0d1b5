#!/usr/bin/env bash
# Builds the solution, starts the replacement API in the background on DALLEVIA_API and the app on the phone stand-in
# (commands from this terminal, data under $HOME); the API's lines (codes, passwords) show here too; it stops when the device exits.
set -e
cd "$(dirname "$0")"
export DALLEVIA_API="${DALLEVIA_API:-http://127.0.0.1:5080/}"
build=$(dotnet build RalmeFen.sln -nologo -v q) || { echo "$build" >&2; exit 1; }
log=$(mktemp)
dotnet stubs/Server/bin/Debug/net10.0/Server.dll > >(tee "$log" >&2) 2>&1 &
server=$!
trap 'kill $server 2>/dev/null; rm -f "$log"' EXIT
until grep -q "listening on" "$log"; do kill -0 $server 2>/dev/null || exit 1; sleep 0.2; done
cd stubs/Device/bin/Debug/net10.0 && dotnet Device.dll
