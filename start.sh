#!/usr/bin/env bash
# Builds the site and serves it on loopback: fastcgi-mono-server4 behind nginx. Ctrl-C stops both.
# PORT (nginx, default 8080) and FASTCGI_PORT (default 9001) change the ports.
set -e
cd "$(dirname "$0")"
PORT=${PORT:-8080}
FASTCGI_PORT=${FASTCGI_PORT:-9001}
dotnet build src -nologo -v q
run=$(mktemp -d)
for d in body fastcgi proxy scgi uwsgi; do
    temp_paths="$temp_paths ${d/body/client_body}_temp_path $run/$d;"
done
cat > "$run/nginx.conf" <<CONF
daemon off;
pid $run/nginx.pid;
error_log $run/error.log;
events {}
http {
    access_log off;
    $temp_paths
    server {
        listen 127.0.0.1:$PORT;
        root $PWD/src;
        location / {
            include /etc/nginx/fastcgi_params;
            fastcgi_param PATH_INFO "";
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
            fastcgi_pass 127.0.0.1:$FASTCGI_PORT;
        }
    }
}
CONF
trap 'kill $(jobs -p) 2>/dev/null; wait; rm -rf "$run"' EXIT
trap 'exit 0' INT TERM
fastcgi-mono-server4 --applications=/:"$PWD/src" --socket=tcp:127.0.0.1:$FASTCGI_PORT &
nginx -p "$run" -c "$run/nginx.conf" &
echo "Serving http://127.0.0.1:$PORT/"
wait
