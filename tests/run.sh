#!/usr/bin/env bash
# Builds everything and runs all tests under Mono and Xvfb, with the SQL Server stand-in
# (stubs/sqlserver) on port 14331 over a fresh data folder; stops it afterwards.
set -e
cd "$(dirname "$0")/.."
dotnet build -v q -nologo example/Example.csproj
dotnet build -v q -nologo tests/UserAuthority.Tests.csproj
tmp=$(mktemp -d)
python3 stubs/sqlserver/tds_server.py 14331 "$tmp/data" & server=$!
trap 'kill $server; rm -rf "$tmp"' EXIT
for i in $(seq 100); do (echo > /dev/tcp/127.0.0.1/14331) 2>/dev/null && break; sleep 0.1; done
out=tests/bin/Debug/net48
rm -rf "$out/XML" "$out/MultiLanguageXML" "${out}Log" "${out}Setting.ini"  # the tests' base folder has no trailing slash
runner="${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
XDG_CONFIG_HOME="$tmp/config" MONO_IOMAP=all xvfb-run -a mono "$runner" "$out/UserAuthority.Tests.dll" -noshadow "$@"
