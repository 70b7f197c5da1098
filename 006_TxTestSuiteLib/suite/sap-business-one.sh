#!/bin/sh
# Starts the client stand-in (stubs/SAPBusinessOne) for the suite's StartBusinessOne step, passing
# the step's switches on. Under Mono every managed program's process name is that of the runtime
# ("mono-sgen"), so the stand-in runs under a copy of the runtime named "SAP Business One": the
# name by which QuitBusinessOne finds and stops the client. It runs as a child of this script, not
# in its place: Mono names the runner's own child processes by their full path.
here=$(cd "$(dirname "$0")" && pwd)
runtime="${TMPDIR:-/tmp}/sbo-runtime/SAP Business One"
[ -x "$runtime" ] || { mkdir -p "$(dirname "$runtime")" && cp "$(readlink -f "$(command -v mono)")" "$runtime"; }
"$runtime" "$here/../../stubs/SAPBusinessOne/bin/Debug/net48/SAPBusinessOne.exe" --serve --no-addon "$@"
