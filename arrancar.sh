#!/bin/bash
# Arranque: compila, arranca el sustituto de SQL Server con Database/ en 127.0.0.1:14330 y abre el programa.
# Los datos que el programa lee de CommonApplicationData/Amikit (en Mono, /usr/share/Amikit) son los de Datos/.
set -e
cd "$(dirname "$0")"
dotnet build Enterprise.sln -v q -nologo
ln -sfn "$PWD/Datos" /usr/share/Amikit
coproc SERVIDOR { exec dotnet stubs/SqlServer/bin/Debug/net10.0/SqlServer.dll 14330 "${TMPDIR:-/tmp}/amikit.db" Database; }
trap 'kill $SERVIDOR_PID' EXIT
while read -r linea <&"${SERVIDOR[0]}" && [[ $linea != listening* ]]; do :; done
mono Drarevel/bin/Debug/net48/Drarevel.exe
