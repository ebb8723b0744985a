#!/usr/bin/env bash
# Starts the program with what it needs: PostgreSQL (its databases made anew), the stand-in app for the outside services
# and sign-in on 127.0.0.1:5100, then the program on 127.0.0.1:5000.
set -euo pipefail
cd "$(dirname "$0")/.."
bash scripts/postgres.sh
# Each start begins with empty databases, which the program creates from its model.
for db in $(grep -o 'Database=[a-z_]*' src/RevenueCompanionSuite.WebApi/appsettings.json | cut -d= -f2); do
  su postgres -c "psql -qc 'drop database if exists $db with (force)'"
done
dotnet build RevenueCompanionSuite.sln -nologo -v q
dotnet stubs/OutsideServices/bin/Debug/net10.0/OutsideServices.dll &
trap 'kill $! 2>/dev/null' EXIT
cd src/RevenueCompanionSuite.WebApi && dotnet bin/Debug/net10.0/RevenueCompanionSuite.WebApi.dll
