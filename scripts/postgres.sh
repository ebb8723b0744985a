#!/usr/bin/env bash
# Installs PostgreSQL if it is missing, starts it, and makes the role the settings name.
# PostgreSQL stands in for SQL Server here; the program creates its databases at start.
set -euo pipefail
if ! ls /usr/lib/postgresql/*/bin/pg_ctl >/dev/null 2>&1; then
  apt-get update -qq && DEBIAN_FRONTEND=noninteractive apt-get install -y -qq postgresql >/dev/null
fi
if ! pg_lsclusters -h | grep -q online; then
  pg_ctlcluster "$(pg_lsclusters -h | awk 'NR==1{print $1}')" main start
fi
for i in $(seq 1 30); do su postgres -c "psql -qtAc 'select 1'" >/dev/null 2>&1 && break; sleep 1; done
su postgres -c "psql -qtAc \"select 1 from pg_roles where rolname='rcs'\"" | grep -q 1 \
  || su postgres -c "psql -qc \"create role rcs login createdb password 'rcs'\""
