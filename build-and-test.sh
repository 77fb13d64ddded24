#!/usr/bin/env bash
# Installs what a new Debian machine lacks (Mono, its service host, Xvfb, SQLite), builds the whole solution
# into bin/ and runs the tests under Mono (Xvfb for the WinForms log window).
set -euo pipefail
cd "$(dirname "$0")"
if ! command -v mono >/dev/null || ! command -v xvfb-run >/dev/null || ! command -v mono-service >/dev/null; then
  apt-get update -qq
  DEBIAN_FRONTEND=noninteractive apt-get install -y -qq --no-install-recommends \
    mono-devel mono-4.0-service xvfb xauth libsqlite3-0 >/dev/null
fi
export MONO_IOMAP=all
dotnet build MireRa.sln -nologo -v q
# -noreset: Mono probes the display once and closes it; a resetting Xvfb refuses the next connection.
xvfb-run -a -s "-screen 0 1280x1024x24 -noreset" dotnet test tests/MireRa.Tests/MireRa.Tests.csproj --no-build -nologo
