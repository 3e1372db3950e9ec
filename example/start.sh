#!/usr/bin/env bash
# Builds CMS.Util, makes the example's SQLite database from the library's schema and seed.sql, and
# serves the site at http://127.0.0.1:$PORT/Default.aspx (fastcgi-mono-server4 behind nginx).
set -e
cd "$(dirname "$0")"
PORT=${PORT:-8080}
FASTCGI_PORT=${FASTCGI_PORT:-9000}
dotnet build ../src/CMS.Util.csproj -c Release -o bin
rm -f App_Data/cms.db
cat ../src/DAL/schema.sql App_Data/seed.sql | sqlite3 App_Data/cms.db
mkdir -p App_Data/mail
conf=$(mktemp)
cat > "$conf" <<NGINX
daemon off;
pid $conf.pid;
error_log stderr;
events {}
http {
    access_log off;
    server {
        listen 127.0.0.1:$PORT;
        root $PWD;
        location / {
            include /etc/nginx/fastcgi_params;
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
            fastcgi_param PATH_INFO "";
            fastcgi_pass 127.0.0.1:$FASTCGI_PORT;
        }
    }
}
NGINX
export MONO_IOMAP=all
fastcgi-mono-server4 /applications=/:"$PWD" /socket=tcp:127.0.0.1:$FASTCGI_PORT &
trap 'kill $! 2>/dev/null' EXIT
echo "Serving http://127.0.0.1:$PORT/Default.aspx"
nginx -c "$conf"
