#!/usr/bin/env bash
# Builds the whole solution and runs all tests (xunit, net48 on Mono) under a virtual display,
# with the stand-in database of stubs/osmdb started and loaded.
set -euo pipefail
export MONO_IOMAP=all
cd "$(dirname "$0")"
stubs/osmdb/setup.sh
dotnet build SoldeVex.sln
# The tests run with a home of their own (Mono's registry ~/.mono, ~/.config, ~/.local/share), so the
# user's CaltaZo settings and files stay as they were; the NuGet package folder stays the user's.
home=$(mktemp -d)
trap 'rm -rf "$home"' EXIT
env -u XDG_CONFIG_HOME -u XDG_DATA_HOME HOME="$home" NUGET_PACKAGES="${NUGET_PACKAGES:-$HOME/.nuget/packages}" \
  xvfb-run -a dotnet test tests/SoldeVex.Tests/SoldeVex.Tests.csproj --no-build
