#!/usr/bin/env bash
# Starts the example site for one part (001 or 002) on 127.0.0.1 and a port: builds the part, puts its
# assembly, the stand-ins, the views and the example into out/site-<part>, and runs the host.
# The site's repository (App_Data) is copied from the example only once, so committed changes stay.
set -e
part=${1:?usage: run-site.sh 001|002 [port]}
port=${2:-8080}
root=$(cd "$(dirname "$0")" && pwd)
site="$root/out/site-$part"
dotnet build "$root/${part}_Telerik/RadEditorMcmsPlaceholder$part.csproj" -o "$site/bin" -v quiet -nologo
dotnet build "$root/stubs/Host/McmsHost.csproj" -o "$site/bin" -v quiet -nologo
for file in "$root"/example/* "$root"/web/*; do
	[ "$(basename "$file")" = App_Data ] || cp -r "$file" "$site/"
done
[ -d "$site/App_Data" ] || cp -r "$root/example/App_Data" "$site/"
sed -i "s/RadEditorMcmsPlaceholder001/RadEditorMcmsPlaceholder$part/" "$site/Web.config"
exec mono "$site/bin/McmsHost.exe" "$site" "$port"
