#!/usr/bin/env bash
# Builds everything, starts what the tests need (./serve.sh, MariaDB with the fee importer's
# login), runs every test on an X display of its own, and stops the web host again.
set -eu
cd "$(dirname "$0")"
dotnet build PracticeOffice.slnx
./FeeImporter/mariadb.sh
./serve.sh start
trap './serve.sh stop' EXIT
MONO_IOMAP=all xvfb-run -a dotnet test PracticeOffice.slnx --no-build
