#!/usr/bin/env bash
# Builds the whole solution and runs all tests (xunit, net48 on Mono) under a virtual display,
# with the stand-in database of stubs/osmdb started and loaded.
set -euo pipefail
export MONO_IOMAP=all
cd "$(dirname "$0")"
stubs/osmdb/setup.sh
dotnet build SoldeVex.sln
xvfb-run -a dotnet test tests/SoldeVex.Tests/SoldeVex.Tests.csproj --no-build
