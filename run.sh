#!/bin/bash
# Builds, tests and starts the programs of this repo (see README.md).
set -eo pipefail
cd "$(dirname "$0")"
export MONO_IOMAP=all DOTNET_CLI_TELEMETRY_OPTOUT=1 DOTNET_NOLOGO=1
OUT=.out

build() {
  dotnet build LandaTro.slnx -nologo -v q -clp:NoSummary -c Debug "$@"
}

# Runs a program under the current display, or under Xvfb when there is none.
gui() {
  if [ -n "$DISPLAY" ]; then "$@"; else xvfb-run -a -s "-screen 0 1280x900x24" "$@"; fi
}

case "$1" in
  build) build ;;
  test)
    build
    mkdir -p "$OUT"
    rm -rf "$OUT/registry" "$OUT/home"; mkdir -p "$OUT/registry" "$OUT/home"
    runner=$(ls -d ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe)
    # The tests get a registry and a home of their own, never the user's settings.
    set +e
    MONO_REGISTRY_PATH="$PWD/$OUT/registry" HOME="$PWD/$OUT/home" XDG_CONFIG_HOME="$PWD/$OUT/home/.config" \
      xvfb-run -a -s "-screen 0 1280x900x24" mono "$runner" \
      tests/LandaTro.Tests/bin/Debug/net48/LandaTro.Tests.dll -appdomains denied -parallel none -xml "$OUT/results.xml" 2>&1 | tee "$OUT/test.log"
    rc=${PIPESTATUS[0]}
    set -e
    python3 - "$OUT/results.xml" <<'PY' || true
import sys, xml.etree.ElementTree as E
a = E.parse(sys.argv[1]).getroot().find("assembly")
t, f, s = int(a.get("total")), int(a.get("failed")) + int(a.get("errors", 0)), int(a.get("skipped"))
print(f"{t - f - s} passed, {f} failed, {s} skipped")
PY
    exit $rc ;;
  bot)
    dotnet build 001_RepairRegistry/RepairRegistry.csproj -nologo -v q -clp:NoSummary
    shift; gui mono 001_RepairRegistry/bin/Debug/net48/RepairRegistry.exe "$@" ;;
  crm)
    dotnet build stubs/CrmServer/CrmServer.csproj -nologo -v q -clp:NoSummary
    shift; mono stubs/CrmServer/bin/Debug/net48/CrmServer.exe "$@" ;;
  addin)
    # The build's package restore must not go through a proxy meant for the add-in's run (README).
    env -u http_proxy -u HTTP_PROXY dotnet build stubs/Host/Host.csproj -nologo -v q -clp:NoSummary
    shift; gui mono stubs/Host/bin/Debug/net48/Host.exe "$@" ;;
  update-server)
    # stubs/UpdateServer served as static files, plus an empty folder that answers the add-in's
    # connectivity probe (AppConstants.GoogleUrl) when a run's http_proxy points here.
    port=${2:-8791} root=$OUT/update-server
    rm -rf "$root"; mkdir -p "$root/http:/www.google.com"; cp stubs/UpdateServer/* "$root"
    exec python3 -m http.server --bind 127.0.0.1 "$port" --directory "$root" ;;
  *) echo "usage: ./run.sh build|test|bot|crm|addin|update-server"; exit 2 ;;
esac
