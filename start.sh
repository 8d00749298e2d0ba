#!/usr/bin/env bash
# Lance AGRAF-SSR sous Mono ; construit d'abord si besoin, et sous Xvfb quand il n'y a pas d'affichage.
set -e
cd "$(dirname "$0")"
[ -f out/AGRAF-SSR.exe ] || bash build.sh
export MONO_IOMAP=all
if [ -z "$DISPLAY" ]; then
  exec xvfb-run -a -s "-screen 0 1280x1024x24" mono out/AGRAF-SSR.exe "$@"
fi
exec mono out/AGRAF-SSR.exe "$@"
