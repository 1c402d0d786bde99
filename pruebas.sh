#!/usr/bin/env bash
# Installs what is missing (Debian packages), builds everything and runs the tests under Mono and Xvfb.
# The last line reads "N passed, N failed"; the exit code is the test runner's.
set -u
cd "$(dirname "$0")"
SUDO=""; [ "$(id -u)" = 0 ] || SUDO=sudo
PAQUETES="mono-devel libgdiplus xvfb xauth libsqlite3-0 unixodbc libsqliteodbc python3-pyftpdlib python3-aiosmtpd tzdata openssl"
if ! dpkg -s $PAQUETES >/dev/null 2>&1; then
    $SUDO apt-get update -q && DEBIAN_FRONTEND=noninteractive $SUDO apt-get install -y -q $PAQUETES || exit 1
fi
dotnet build BelneTra.slnx -v q -nologo || exit 1
RUNNER="${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
SALIDA=$(mktemp)
MONO_IOMAP=all xvfb-run -a mono --debug "$RUNNER" artifacts/bin/BelneTra.Tests/debug/BelneTra.Tests.dll "$@" 2>&1 | tee "$SALIDA"
CODIGO=${PIPESTATUS[0]}
grep -o 'Total: [0-9]*, Errors: [0-9]*, Failed: [0-9]*, Skipped: [0-9]*' "$SALIDA" | tail -n 1 |
    awk -F'[:,] *' '{ print $2 - $6 - $8 " passed, " $6 + $4 " failed" }'
rm -f "$SALIDA"
exit $CODIGO
