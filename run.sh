#!/usr/bin/env bash
# Starts the portal: builds Belbeto into web/bin, starts MariaDB (data folder .data/, 127.0.0.1 only),
# loads db/, starts slapd for the directory (ldap://127.0.0.1:3389/), then serves web/ with fastcgi-mono-server4
# behind nginx on http://127.0.0.1:8080/.
# Stays in the foreground; with --background it returns once the home page answers (test.sh uses that),
# with --stop it stops the web host, MariaDB and slapd.
set -euo pipefail
cd "$(dirname "$0")"
ROOT=$PWD
RUN=$ROOT/.run
DATA=$ROOT/.data
DB_PORT=3316
FCGI_PORT=9016
WEB_PORT=8080
SOCK=$RUN/mysqld.sock
mkdir -p "$RUN"

stop_pid() { [ -f "$1" ] && kill "$(cat "$1")" 2>/dev/null || true; rm -f "$1"; return 0; }
stop_host() { stop_pid "$RUN/nginx.pid"; stop_pid "$RUN/fastcgi.pid"; }
if [ "${1:-}" = "--stop" ]; then
  stop_host
  stop_pid "$RUN/mysqld.pid"
  stop_pid "$RUN/slapd.pid"
  exit 0
fi

# Client libraries from the npm registry (installed again when package-lock.json changes); the build embeds some
[ node_modules/.package-lock.json -nt package-lock.json ] || npm ci --no-audit --no-fund >/dev/null
dotnet build Belbeto.csproj -nologo -v q

# MariaDB, started only when it is not running yet
if ! mariadb-admin --socket="$SOCK" -uroot ping >/dev/null 2>&1; then
  if [ ! -d "$DATA/mysql" ]; then
    mariadb-install-db --datadir="$DATA" --user=root --auth-root-authentication-method=socket >"$RUN/mysql-install.log" 2>&1
  fi
  mariadbd --datadir="$DATA" --socket="$SOCK" --port=$DB_PORT --bind-address=127.0.0.1 --lower_case_table_names=1 \
    --pid-file="$RUN/mysqld.pid" --log-error="$RUN/mysqld.log" --user=root --skip-name-resolve \
    --character-set-server=utf8mb4 --collation-server=utf8mb4_general_ci &
  for _ in $(seq 60); do mariadb-admin --socket="$SOCK" -uroot ping >/dev/null 2>&1 && break; sleep 0.5; done
fi
mariadb --socket="$SOCK" -uroot <<SQL
CREATE DATABASE IF NOT EXISTS belbeto CHARACTER SET utf8mb4;
CREATE USER IF NOT EXISTS 'belbeto'@'127.0.0.1' IDENTIFIED BY 'belbeto';
GRANT ALL ON belbeto.* TO 'belbeto'@'127.0.0.1';
SQL
mariadb --socket="$SOCK" -uroot belbeto < db/schema.sql
{ echo "SET @webroot='$ROOT/web';"; cat db/seed.sql; } | mariadb --socket="$SOCK" -uroot belbeto

# The directory of 009: slapd on ldap://127.0.0.1:3389/ with a configuration of its own (not the system one),
# the schema db/ldap.schema, data in .data/ldap loaded from db/ldap.ldif when empty, the sync settings'
# account (db/seed.sql) as its administrator; anonymous reads refused, as AD does.
LDAP_URL=ldap://127.0.0.1:3389/
if ! ldapsearch -x -H $LDAP_URL -s base -b "" >/dev/null 2>&1; then
  cat > "$RUN/slapd.conf" <<CONF
include /etc/ldap/schema/core.schema
include /etc/ldap/schema/cosine.schema
include /etc/ldap/schema/inetorgperson.schema
include $ROOT/db/ldap.schema
pidfile $RUN/slapd.pid
# Mono's LDAP client can crash the web host when it closes (or finalizes) a connection that its reader
# thread still reads; one the server has closed first is closed safely: idle ones are closed here.
idletimeout 1
modulepath /usr/lib/ldap
moduleload back_mdb
moduleload rwm
database mdb
suffix "dc=belbeto,dc=local"
rootdn "cn=ldapadmin,cn=Users,dc=belbeto,dc=local"
rootpw LdapAdmin#1
directory $DATA/ldap
access to * by users read by anonymous auth
# AD takes a short category name (objectCategory=person, =user) for the class; so does this rule.
overlay rwm
rwm-rewriteEngine on
rwm-rewriteContext searchFilter
rwm-rewriteRule "^(.*)[(]objectCategory=(.*)" "%1(objectClass=%2" ":"
CONF
  if [ ! -f "$DATA/ldap/data.mdb" ]; then
    mkdir -p "$DATA/ldap"
    slapadd -q -f "$RUN/slapd.conf" -l db/ldap.ldif
  fi
  slapd -f "$RUN/slapd.conf" -h $LDAP_URL
  for _ in $(seq 40); do ldapsearch -x -H $LDAP_URL -s base -b "" >/dev/null 2>&1 && break; sleep 0.25; done
fi

# The web host: fastcgi-mono-server4 behind nginx
mkdir -p web/App_Data/Logs web/App_Data/Mail web/App_Data/Storage
for res in web/App_Data/Resource/*.txt; do resgen "$res" "${res%.txt}.resources" >/dev/null; done
# Client libraries from npm and stand-ins from stubs/, under the names the pages load
cp node_modules/jquery/tmp/jquery.js web/UI/Script/jquery-1.7.2.min.js
cp node_modules/jquery-ui-dist/jquery-ui.js web/UI/Script/jquery-ui-1.10.4.custom.min.js
cp node_modules/json-js/json2.js web/UI/Script/json.js
mkdir -p web/Themes/My97DatePicker
cp stubs/My97DatePicker/WdatePicker.js web/Themes/My97DatePicker/
for styles in web/Themes/Styles web/Themes/custom/styles; do
  cp node_modules/jquery-ui-dist/jquery-ui.css "$styles/jquery-ui-1.10.4.custom.css"
  cp -r node_modules/jquery-ui-dist/images "$styles/"
done
cp node_modules/ztree/js/jquery.ztree.all.min.js web/UI/Script/jquery.ztree.all-3.5.min.js
cp node_modules/ztree/css/zTreeStyle/zTreeStyle.css web/Themes/Styles/
cp -r node_modules/ztree/css/zTreeStyle/img web/Themes/Styles/
mkdir -p web/UI/script   # FlotChart names ~/UI/script/, lower case
cp node_modules/flot/jquery.flot.js node_modules/flot/excanvas.js web/UI/script/
stop_host
cat > "$RUN/nginx.conf" <<CONF
daemon off;
user root;
worker_processes 1;
pid $RUN/nginx.pid;
error_log $RUN/nginx-error.log;
events { worker_connections 64; }
http {
  access_log $RUN/nginx-access.log;
  client_body_temp_path $RUN/nginx-body;
  fastcgi_temp_path $RUN/nginx-fastcgi;
  proxy_temp_path $RUN/nginx-proxy;
  uwsgi_temp_path $RUN/nginx-uwsgi;
  scgi_temp_path $RUN/nginx-scgi;
  server {
    listen 127.0.0.1:$WEB_PORT;
    charset utf-8;
    root $ROOT/web;
    index Default.aspx;
    location / {
      include /etc/nginx/fastcgi_params;
      fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
      fastcgi_param PATH_INFO "";
      fastcgi_pass 127.0.0.1:$FCGI_PORT;
    }
  }
}
CONF
# A large nursery makes collections rare, so the directory's connections are mostly closed by slapd
# (idletimeout) before the collector finalizes them (see the slapd block).
export MONO_IOMAP=all MONO_GC_PARAMS=nursery-size=256m
# Mono's LDAP client throws on its reader thread when the connection it reads is closed under it (disposed or
# finalized); with the legacy exception policy that thread ends alone instead of the whole web host.
sed 's|</configuration>|<legacyUnhandledExceptionPolicy enabled="1"/></configuration>|' /etc/mono/config >"$RUN/mono.config"
export MONO_CONFIG=$RUN/mono.config
fastcgi-mono-server4 /applications=/:"$ROOT/web" /socket=tcp:127.0.0.1:$FCGI_PORT /logfile="$RUN/fastcgi.log" /printlog=false >"$RUN/fastcgi.out" 2>&1 &
echo $! > "$RUN/fastcgi.pid"
nginx -c "$RUN/nginx.conf" >"$RUN/nginx.out" 2>&1 &

for _ in $(seq 120); do curl -fs -o /dev/null "http://127.0.0.1:$WEB_PORT/" && break; sleep 1; done
echo "Portal: http://127.0.0.1:$WEB_PORT/"
if [ "${1:-}" != "--background" ]; then
  trap '"$ROOT/run.sh" --stop' EXIT
  wait
fi
