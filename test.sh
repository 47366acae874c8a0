#!/usr/bin/env bash
# Builds the portal and runs the tests against it: run.sh --background builds, starts MariaDB and the
# web host on 127.0.0.1 and loads db/; the services are stopped again when the tests end.
set -euo pipefail
cd "$(dirname "$0")"
trap './run.sh --stop' EXIT
./run.sh --background
dotnet test tests/Belbeto.Tests/Belbeto.Tests.csproj -nologo "$@"
