#!/usr/bin/env bash
# Starts the program as its host application does: mono on the built exe with key=value arguments,
# e.g.  xvfb-run -a stubs/prideren.sh vendor=ACME action=wizard output=pdf;/tmp/s.pdf
# Stand-in for the Windows host: MONO_REGISTRY_PATH points at stubs/registry, which holds the
# HKLM "SOFTWARE\Microsoft\Internet Explorer" key (svcVersion) that the program reads at start.
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
exe="$here/../002_TELSALIAPriderenPlugin/bin/Debug/net48/TELSALIA.Prideren.Plugin.exe"
export MONO_IOMAP=all
export MONO_REGISTRY_PATH="$here/registry"
export LANG="${LANG:-de_DE.UTF-8}"
exec mono "$exe" "$@"
