#!/usr/bin/env bash
# Builds the page and serves src/ on http://127.0.0.1:8080: fastcgi-mono-server4 behind nginx.
set -e
cd "$(dirname "$0")"
dotnet build src
nohup fastcgi-mono-server4 /applications=/:"$PWD/src" /socket=tcp:127.0.0.1:9000 > /tmp/crp-fastcgi.log 2>&1 &
nginx -p "$PWD" -c nginx.conf
for i in $(seq 60); do curl -sf -o /dev/null 'http://127.0.0.1:8080/CRPTemplateMappingReport.aspx?param=1' && exit 0; sleep 1; done
exit 1
