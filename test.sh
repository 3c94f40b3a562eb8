#!/usr/bin/env bash
# Builds the whole solution and runs all tests (xunit, net48 on Mono) under a virtual display.
set -euo pipefail
cd "$(dirname "$0")"
export MONO_IOMAP=all
dotnet build SoldeVex.sln
xvfb-run -a dotnet test tests/SoldeVex.Tests/SoldeVex.Tests.csproj --no-build
