#!/usr/bin/env bash
# Builds the application and serves it on http://127.0.0.1:8080/ until stopped: the SQL Server
# stand-in (stubs/sqlserver.py), Mono's FastCGI server and nginx, all on loopback.
set -e
cd "$(dirname "$0")"
app=$PWD/src/TelerikMvcApplication3
dotnet build "$app"
tmp=$(mktemp -d)
trap 'kill $(jobs -p) 2>/dev/null' EXIT
python3 stubs/sqlserver.py "$app/App_Data/Northwind.sql" &
fastcgi-mono-server4 /applications=/:"$app" /socket=tcp:127.0.0.1:9000 &
cat > "$tmp/nginx.conf" <<CONF
daemon off;
pid $tmp/nginx.pid;
error_log stderr;
events {}
http {
    access_log off;
    server {
        listen 127.0.0.1:8080;
        root $app;
        location / {
            include /etc/nginx/fastcgi_params;
            fastcgi_param PATH_INFO "";
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
            fastcgi_pass 127.0.0.1:9000;
        }
    }
}
CONF
echo "Serving http://127.0.0.1:8080/"
nginx -c "$tmp/nginx.conf"
