#!/bin/bash
# Starts the site: Debian's fastcgi-mono-server4 on the web root (src/), behind an nginx on
# 127.0.0.1:${PORT:-8080}. ADS_STORE names the controller data; when unset, a temp copy of
# stubs/ads-store.xml is used. Ctrl-C or TERM stops both. Build first: dotnet build AdsWeb.sln
set -euo pipefail
here="$(cd "$(dirname "$0")" && pwd)"
root="$here/src"
port="${PORT:-8080}"
[ -f "$root/bin/Microsoft.AdsWeb.dll" ] || { echo "Build first: dotnet build AdsWeb.sln" >&2; exit 1; }
tmp="$(mktemp -d)"
# nginx workers run as nobody when started by root: they must reach their temp folders in here.
chmod 711 "$tmp"
if [ -z "${ADS_STORE:-}" ]; then
	export ADS_STORE="$tmp/ads-store.xml"
	cp "$here/../stubs/ads-store.xml" "$ADS_STORE"
fi
fcgi_port="$(python3 -c 'import socket; s=socket.socket(); s.bind(("127.0.0.1", 0)); print(s.getsockname()[1])')"
mkdir -p "$tmp/nginx"
cat > "$tmp/nginx.conf" <<CONF
daemon off;
worker_processes 1;
pid $tmp/nginx.pid;
error_log $tmp/nginx-error.log;
events { worker_connections 64; }
http {
	access_log off;
	client_body_temp_path $tmp/nginx/body;
	fastcgi_temp_path $tmp/nginx/fastcgi;
	proxy_temp_path $tmp/nginx/proxy;
	uwsgi_temp_path $tmp/nginx/uwsgi;
	scgi_temp_path $tmp/nginx/scgi;
	absolute_redirect off;
	server {
		listen 127.0.0.1:$port;
		root $root;
		index default.aspx;
		# The code writes some links in lower case; each view has one name.
		location = /jobdetail.aspx { return 302 /JobDetail.aspx\$is_args\$args; }
		location = /homepage.aspx { return 302 /HomePage.aspx\$is_args\$args; }
		location = /setdetails.aspx { return 302 /SetDetails.aspx\$is_args\$args; }
		location = /devicedetails.aspx { return 302 /DeviceDetails.aspx\$is_args\$args; }
		location / {
			include /etc/nginx/fastcgi_params;
			fastcgi_param PATH_INFO "";
			fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
			fastcgi_pass 127.0.0.1:$fcgi_port;
		}
	}
}
CONF
pids=()
stop() {
	trap - INT TERM EXIT
	kill "${pids[@]}" 2>/dev/null || true
	wait 2>/dev/null || true
	rm -rf "$tmp"
}
trap 'stop; exit 0' INT TERM
trap stop EXIT
fastcgi-mono-server4 --applications=/:"$root" --socket=tcp:127.0.0.1:"$fcgi_port" --logfile="$tmp/fastcgi.log" --loglevels=Error &
pids+=($!)
nginx -c "$tmp/nginx.conf" &
pids+=($!)
echo "ADS Web at http://127.0.0.1:$port/default.aspx (store: $ADS_STORE)"
wait -n "${pids[@]}"
