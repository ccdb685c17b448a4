#!/usr/bin/env bash
# Builds src and serves it at http://127.0.0.1:8080/ until stopped: Mono's FastCGI server behind nginx.
set -e
cd "$(dirname "$0")"
dotnet build src
fastcgi-mono-server4 /applications=/:"$PWD/src" /socket=tcp:127.0.0.1:9000 &
trap 'kill $!' EXIT
nginx -p "$PWD/" -c nginx.conf
