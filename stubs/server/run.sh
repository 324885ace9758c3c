#!/usr/bin/env bash
# Stand-in for the ZenroLin server: builds it if needed, then runs it in the foreground
# (http://127.0.0.1:8080/ZenroLinService/Data.asmx, push server 127.0.0.1:3728). Ctrl-C stops it.
set -euo pipefail
cd "$(dirname "$0")"
if [ ! -f bin/ZenroLin.Server.exe ] || [ -n "$(find . -path ./bin -prune -o -path ./obj -prune -o \( -name '*.cs' -o -name '*.csproj' \) -newer bin/ZenroLin.Server.exe -print)" ]; then
  dotnet build ZenroLin.Server.csproj -nologo -v q
fi
exec mono bin/ZenroLin.Server.exe
