#!/usr/bin/env bash
# Installs Firebird 3.0 from Debian's packages when it is missing, starts the server when it is not
# running, and creates Bralerio.fdb (schema, the program's data, the user Bralerio_Admin) when it
# does not exist. The alias Bralerio.fdb points at the database file.
set -euo pipefail
here="$(cd "$(dirname "$0")" && pwd)"
conf=/etc/firebird/3.0
db=/var/lib/firebird/3.0/data/Bralerio.fdb

if ! command -v isql-fb >/dev/null || [ ! -x /usr/sbin/fbguard ]; then
    apt-get update
    DEBIAN_FRONTEND=noninteractive apt-get install -y firebird3.0-server firebird3.0-utils
fi

grep -q '^Bralerio.fdb' "$conf/databases.conf" || echo "Bralerio.fdb = $db" >> "$conf/databases.conf"

if ! pgrep -x firebird >/dev/null; then
    /usr/sbin/fbguard -daemon -forever
    for _ in $(seq 1 30); do
        (exec 3<>/dev/tcp/127.0.0.1/3050) 2>/dev/null && break
        sleep 1
    done
fi

if [ ! -f "$db" ]; then
    . "$conf/SYSDBA.password"
    {
        echo "CREATE DATABASE 'localhost:Bralerio.fdb' USER 'SYSDBA' PASSWORD '$ISC_PASSWORD' DEFAULT CHARACTER SET UTF8;"
        echo "CREATE OR ALTER USER BRALERIO_ADMIN PASSWORD '<db-password>';"
        echo "COMMIT;"
        cat "$here/schema.sql" "$here/data.sql"
        cat <<'SQL'
SET TERM ^;
EXECUTE BLOCK AS
DECLARE t VARCHAR(63);
BEGIN
  FOR SELECT TRIM(RDB$RELATION_NAME) FROM RDB$RELATIONS WHERE RDB$SYSTEM_FLAG = 0 INTO :t DO
    EXECUTE STATEMENT 'GRANT ALL ON ' || t || ' TO USER BRALERIO_ADMIN';
END^
SET TERM ;^
COMMIT;
SQL
    } | isql-fb -q -bail -user SYSDBA -password "$ISC_PASSWORD"
fi
