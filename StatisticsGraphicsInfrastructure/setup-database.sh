#!/bin/sh
# Starts PostgreSQL on this machine, creates the peoplecounter role and database if they are
# missing and loads the schema. Run as root.
set -e
here=$(cd "$(dirname "$0")" && pwd)
pg_ctlcluster 15 main start 2>/dev/null || true
su postgres -c "psql -tAc \"SELECT 1 FROM pg_roles WHERE rolname='peoplecounter'\"" | grep -q 1 ||
  su postgres -c "psql -c \"CREATE ROLE peoplecounter LOGIN PASSWORD 'peoplecounter'\""
su postgres -c "psql -tAc \"SELECT 1 FROM pg_database WHERE datname='peoplecounter'\"" | grep -q 1 ||
  su postgres -c "createdb -O peoplecounter peoplecounter"
PGPASSWORD=peoplecounter psql -q -h localhost -U peoplecounter -d peoplecounter -f "$here/schema.sql"
