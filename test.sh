#!/usr/bin/env bash
# Installe ce qui manque (mono-complete, xvfb, gcc), construit tout et lance les tests sous Mono.
# Dernière ligne : "N passed, N failed" (totaux du runner xunit).
set -e
cd "$(dirname "$0")"
manque=""
command -v mono >/dev/null 2>&1 || manque="$manque mono-complete"
command -v Xvfb >/dev/null 2>&1 || manque="$manque xvfb"
command -v gcc  >/dev/null 2>&1 || manque="$manque gcc"
if [ -n "$manque" ]; then
  apt-get update -qq && DEBIAN_FRONTEND=noninteractive apt-get install -y -qq $manque >/dev/null
fi
dotnet build tests/Tests.csproj -nologo -v q -clp:ErrorsOnly
make -s -C stubs OUT=../out
export MONO_IOMAP=all
if [ -z "$DISPLAY" ]; then
  Xvfb :93 -screen 0 1280x1024x24 >/dev/null 2>&1 & xpid=$!
  trap 'kill $xpid 2>/dev/null || true' EXIT
  export DISPLAY=:93
  sleep 1
fi
runner=$(ls -d "${NUGET_PACKAGES:-$HOME/.nuget/packages}"/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe)
set +e
(cd out && mono "$runner" AgrafSsr.Tests.dll -noshadow -parallel none -xml tests.xml)
rc=$?
set -e
python3 - <<'PY'
import xml.etree.ElementTree as ET
a = ET.parse("out/tests.xml").getroot().find("assembly")
print(f"{a.get('passed')} passed, {int(a.get('failed')) + int(a.get('errors', 0))} failed")
PY
exit $rc
