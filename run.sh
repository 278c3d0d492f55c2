#!/usr/bin/env bash
# ./run.sh start  - installs what is missing, builds, starts MariaDB (schema loaded once), the SMTP and
#                   outside-service stand-ins and the service on http://127.0.0.1:8080/
# ./run.sh test   - builds, starts all that on a freshly loaded database, runs the tests, stops it all
# ./run.sh stop   - stops what start left running
# Run-time files (database, mails, logs, pids) live in .run/ (git-ignored).
set -euo pipefail
ROOT=$(cd "$(dirname "$0")" && pwd)
RUN=$ROOT/.run
SOCK=$RUN/mysql.sock
export MONO_IOMAP=all

install_packages() {
    local missing=""
    for p in mono-complete mono-fastcgi-server4 nginx-light mariadb-server python3-aiosmtpd; do
        dpkg -s "$p" >/dev/null 2>&1 || missing="$missing $p"
    done
    if [ -n "$missing" ]; then
        apt-get update -q && DEBIAN_FRONTEND=noninteractive apt-get install -y -q $missing
    fi
}

build() { dotnet build "$ROOT/SyneLin.sln" -nologo -v q; }

wait_for() { # wait_for NAME COMMAND...
    local name=$1; shift
    for _ in $(seq 1 120); do "$@" >/dev/null 2>&1 && return 0; sleep 0.5; done
    echo "$name did not come up; see $RUN/*.log" >&2; return 1
}

start_database() { # start_database fresh|keep
    mkdir -p "$RUN"
    [ -d "$RUN/mysql/mysql" ] || mariadb-install-db --user=root --datadir="$RUN/mysql" >"$RUN/mysql-install.log" 2>&1
    mysqld_safe --user=root --datadir="$RUN/mysql" --socket="$SOCK" --port=3307 --bind-address=127.0.0.1 \
        --pid-file="$RUN/mysql.pid" --log-error="$RUN/mysql.log" >/dev/null 2>&1 &
    wait_for MariaDB mysqladmin --socket="$SOCK" -uroot ping
    local sql="mysql --socket=$SOCK -uroot"
    if [ "$1" = fresh ] || ! $sql -e "USE synelin" 2>/dev/null; then
        $sql -e "DROP DATABASE IF EXISTS synelin; CREATE DATABASE synelin CHARACTER SET utf8mb4;
                 CREATE USER IF NOT EXISTS 'synelin'@'127.0.0.1' IDENTIFIED BY 'synelin';
                 GRANT ALL ON synelin.* TO 'synelin'@'127.0.0.1';"
        $sql synelin <"$ROOT/SSDal/Database/schema.sql"
    fi
}

start_standins() {
    mkdir -p "$RUN/Maildir/tmp" "$RUN/Maildir/new" "$RUN/Maildir/cur"
    /usr/bin/python3 -m aiosmtpd -n -l 127.0.0.1:2525 -c aiosmtpd.handlers.Mailbox "$RUN/Maildir" >"$RUN/smtp.log" 2>&1 &
    echo $! >"$RUN/smtp.pid"
    local outside=$ROOT/stubs/OutsideServices/bin/OutsideServices.exe
    if [ -f "$outside" ]; then
        mono "$outside" 127.0.0.1:8091 >"$RUN/outside.log" 2>&1 &
        echo $! >"$RUN/outside.pid"
    fi
}

start_service() {
    mkdir -p "$RUN/nginx"
    cat >"$RUN/nginx/nginx.conf" <<CONF
user root;
pid $RUN/nginx/nginx.pid;
error_log $RUN/nginx/error.log;
events {}
http {
    access_log $RUN/nginx/access.log;
    client_body_temp_path $RUN/nginx/body;
    fastcgi_temp_path $RUN/nginx/fastcgi;
    client_max_body_size 50m;
    server {
        listen 127.0.0.1:8080;
        root $ROOT/src;
        location / {
            include /etc/nginx/fastcgi_params;
            fastcgi_param PATH_INFO "";
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
            fastcgi_read_timeout 300;
            fastcgi_pass 127.0.0.1:9000;
        }
    }
}
CONF
    fastcgi-mono-server4 /applications=/:"$ROOT/src" /socket=tcp:127.0.0.1:9000 >"$RUN/fastcgi.log" 2>&1 &
    echo $! >"$RUN/fastcgi.pid"
    nginx -c "$RUN/nginx/nginx.conf" -p "$RUN/nginx"
    wait_for "The service" curl -sf -o /dev/null -X OPTIONS http://127.0.0.1:8080/
}

stop() {
    [ -f "$RUN/nginx/nginx.pid" ] && nginx -c "$RUN/nginx/nginx.conf" -p "$RUN/nginx" -s stop 2>/dev/null || true
    for p in fastcgi outside smtp; do
        [ -f "$RUN/$p.pid" ] && kill "$(cat "$RUN/$p.pid")" 2>/dev/null || true
        rm -f "$RUN/$p.pid"
    done
    [ -S "$SOCK" ] && mysqladmin --socket="$SOCK" -uroot shutdown 2>/dev/null || true
}

case "${1:-}" in
    start)
        install_packages; build; stop
        start_database keep; start_standins; start_service
        echo "The service listens on http://127.0.0.1:8080/ (mails in $RUN/Maildir; ./run.sh stop ends it)";;
    test)
        install_packages; build; stop
        trap stop EXIT
        rm -rf "$RUN/Maildir"
        start_database fresh; start_standins; start_service
        dotnet test "$ROOT/tests/SyneLin.Tests/SyneLin.Tests.csproj" --no-build -nologo;;
    stop) stop;;
    *) echo "usage: $0 start|test|stop" >&2; exit 2;;
esac
