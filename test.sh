#!/usr/bin/env bash
# Builds everything, starts what the tests need (./serve.sh), runs every test, stops it again.
set -eu
cd "$(dirname "$0")"
dotnet build PracticeOffice.slnx
./serve.sh start
trap './serve.sh stop' EXIT
dotnet test PracticeOffice.slnx --no-build
