#!/usr/bin/env bash
# Builds the solution and runs the xunit tests under Mono (inside Xvfb when there is no display).
set -eu
cd "$(dirname "$0")/.."
dotnet build ObteLix.sln -nologo -v q
runner=$(find "${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3" -name xunit.console.exe -path '*net48*' | head -1)
export MONO_IOMAP=all LANG=en_US.UTF-8 MONO_REGISTRY_PATH="${MONO_REGISTRY_PATH:-$(mktemp -d)}"
x=; [ -n "${DISPLAY:-}" ] || x="xvfb-run -a"
$x mono "$runner" tests/ObteLix.Tests/bin/Debug/ObteLix.Tests.dll -parallel none -noshadow
