#!/usr/bin/env bash
# Starts the program as its host application does: mono on the built exe with key=value arguments,
# e.g.  xvfb-run -a stubs/prideren.sh vendor=ACME action=wizard 'output=pdf;/tmp/s.pdf'
# Stand-in for the Windows host: MONO_REGISTRY_PATH points at stubs/registry, which holds the
# HKLM "SOFTWARE\Microsoft\Internet Explorer" key (svcVersion) that the program reads at start.
# Without a host= argument it starts the service stand-in (stubs/PriderenService) on 127.0.0.1:$PRIDEREN_PORT.
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
exe="${PRIDEREN_EXE:-$here/../002_TELSALIAPriderenPlugin/bin/Debug/net48/TELSALIA.Prideren.Plugin.exe}"
export MONO_IOMAP=all
export MONO_REGISTRY_PATH="$here/registry"
export LANG=de_DE.UTF-8
args=("$@")
if ! printf '%s\n' "${args[@]+"${args[@]}"}" | grep -qiE '^[/-]?host='; then
  port="${PRIDEREN_PORT:-5123}"
  mono "$here/PriderenService/bin/Debug/net48/PriderenService.exe" "$port" >/dev/null &
  server=$!
  trap 'kill $server 2>/dev/null || true' EXIT
  for _ in $(seq 50); do (echo >/dev/tcp/127.0.0.1/"$port") 2>/dev/null && break; sleep 0.1; done
  args+=("host=http://127.0.0.1:$port/")
fi
mono "$exe" "${args[@]}"
