#!/usr/bin/env bash
# Builds everything and runs every test against PostgreSQL (started here if it is not running).
set -euo pipefail
cd "$(dirname "$0")/.."
bash scripts/postgres.sh
dotnet test tests/RevenueCompanionSuite.Tests/RevenueCompanionSuite.Tests.csproj -nologo "$@"
