#!/usr/bin/env bash
# Starts the program with what it needs: PostgreSQL, the stand-in app for the outside services
# and sign-in on 127.0.0.1:5100, then the program on 127.0.0.1:5000.
set -euo pipefail
cd "$(dirname "$0")/.."
bash scripts/postgres.sh
dotnet build RevenueCompanionSuite.sln -nologo -v q
dotnet stubs/OutsideServices/bin/Debug/net10.0/OutsideServices.dll &
trap 'kill $! 2>/dev/null' EXIT
cd 001_RevenueCompanionSuiteWebApiContr && dotnet bin/Debug/net10.0/RevenueCompanionSuite.WebApi.dll
