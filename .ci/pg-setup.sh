#!/usr/bin/env bash
# PostgreSQL stands in for SQL Server: install, start, and make role flex / database DRARAVAN.
# Idempotent: safe to run on every CI run and on a machine where it already ran.
# Settings then use: Server=127.0.0.1;Database=DRARAVAN;User Id=flex;Password=flex;TrustServerCertificate=True
if ! command -v pg_ctlcluster >/dev/null 2>&1 || ! ls /usr/lib/postgresql/*/bin/postgres >/dev/null 2>&1; then
  apt-get update -qq
  DEBIAN_FRONTEND=noninteractive apt-get install -y -qq postgresql >/dev/null
fi
PG_VER=$(ls /usr/lib/postgresql | sort -n | tail -1)
if ! pg_lsclusters -h | awk '{print $1" "$2}' | grep -qx "$PG_VER main"; then
  pg_createcluster "$PG_VER" main >/dev/null
fi
pg_ctlcluster "$PG_VER" main start >/dev/null 2>&1 || true
for i in $(seq 1 30); do
  su postgres -c "pg_isready -q -h 127.0.0.1 -p 5432" && break
  sleep 1
done
su postgres -c "psql -v ON_ERROR_STOP=1 -qAt" <<'SQL'
SET client_min_messages = warning;
DO $$ BEGIN
  IF NOT EXISTS (SELECT FROM pg_roles WHERE rolname = 'flex') THEN
    CREATE ROLE flex LOGIN PASSWORD 'flex' CREATEDB;
  END IF;
END $$;
SELECT 'CREATE DATABASE "DRARAVAN" OWNER flex' WHERE NOT EXISTS (SELECT FROM pg_database WHERE datname = 'DRARAVAN')\gexec
\c DRARAVAN
SET client_min_messages = warning;
CREATE SCHEMA IF NOT EXISTS dbo AUTHORIZATION flex;
CREATE EXTENSION IF NOT EXISTS citext;
SQL
