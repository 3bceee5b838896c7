#!/usr/bin/env bash
# Builds renveNia CMS, starts the SQL Server stand-in (stubs/SqlServer) on 127.0.0.1:14330 with the
# database data/renveNia.db (made from db/renveNia.sql when missing), and serves web/ on
# 127.0.0.1:8080 (nginx in front of Mono's fastcgi-mono-server4). Ctrl-C stops them all.
set -e
cd "$(dirname "$0")"
bash .ci/install mono-devel libgdiplus mono-fastcgi-server4 nginx-light
dotnet build src/renveNia.CMS.csproj -nologo -v q
dotnet build stubs/SqlServer/SqlServer.csproj -nologo -v q
mkdir -p data/nginx web/UploadFile/InfoFile web/UploadFile/AnnexFile web/UploadFile/ColumnFile \
    web/UploadFile/SpecialFile web/UploadFile/AdvFile web/UploadFile/DataBase
trap 'kill $(jobs -p) 2>/dev/null' EXIT
dotnet stubs/SqlServer/bin/SqlServer.dll data/renveNia.db db/renveNia.sql 14330 &
timeout 30 bash -c 'until (exec 3<>/dev/tcp/127.0.0.1/14330) 2>/dev/null; do sleep 0.2; done'
fastcgi-mono-server4 /applications=/:"$PWD/web/" /socket=tcp:127.0.0.1:9000 &
nginx -p "$PWD" -c conf/nginx.conf &
echo "renveNia CMS: http://127.0.0.1:8080/"
wait
