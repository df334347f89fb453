#!/usr/bin/env bash
# Builds and starts the example under Mono, with the SQL Server stand-in on port 14330.
set -e
cd "$(dirname "$0")"
dotnet build -v q -nologo Example.csproj
python3 ../stubs/sqlserver/tds_server.py 14330 data & server=$!
trap 'kill $server' EXIT
sleep 1
cd bin/Debug/net48 && MONO_IOMAP=all mono Example.exe
