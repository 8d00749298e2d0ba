#!/usr/bin/env bash
# Construit tout (build.sh installe ce qui manque) et lance les tests sous Mono.
# Dernière ligne : "N passed, N failed" (totaux du runner xunit).
set -e
cd "$(dirname "$0")"
bash build.sh
export MONO_IOMAP=all
# Le runner est copié dans out/ : Application.ExecutablePath (dossier d'installation lu par OFrmPp)
# désigne alors out/, où sont l'exe, les DLL et sys/, tables/, doc/.
cp -u "${NUGET_PACKAGES:-$HOME/.nuget/packages}"/xunit.runner.console/2.9.3/tools/net48/* out/
set +e
xvfb=()
[ -z "$DISPLAY" ] && xvfb=(xvfb-run -a -s "-screen 0 1280x1024x24")
rm -f out/tests.xml
(cd out && "${xvfb[@]}" mono xunit.console.exe AgrafSsr.Tests.dll -noshadow -parallel none -xml tests.xml)
rc=$?
set -e
python3 - <<'PY'
import xml.etree.ElementTree as ET
a = ET.parse("out/tests.xml").getroot().find("assembly")
print(f"{a.get('passed')} passed, {int(a.get('failed')) + int(a.get('errors', 0))} failed")
PY
exit $rc
