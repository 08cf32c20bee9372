#!/usr/bin/env bash
# Builds the C stand-ins and the solution into bin/, then runs every test project under Mono inside the
# private network namespace of netns.sh. The last line reads "N passed, N failed". Usage: bash build.sh
set -u
cd "$(dirname "$0")"
export MONO_IOMAP=all
mkdir -p bin
for c in stubs/native/*.c; do
  gcc -shared -fPIC -O2 -o "bin/lib$(basename "$c" .c).so" "$c" || exit 1
done
dotnet build AllShare.sln -nologo -v q -clp:ErrorsOnly || exit 1

runner=$(ls ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe)
tests=$(for p in tests/*/*.csproj; do n=$(basename "$p" .csproj); [ -f "bin/$n.dll" ] && echo "bin/$n.dll"; done)
log=$(mktemp)
./netns.sh mono "$runner" $tests -noshadow -nologo -parallel none 2>&1 | tee "$log"
total=$(grep -oE 'Total: *[0-9]+, Errors: *[0-9]+, Failed: *[0-9]+, Skipped: *[0-9]+' "$log" | tail -1)
n=$(echo "$total" | grep -oE '[0-9]+' | head -4 | tr '\n' ' ')
set -- $n 0 0 0 0
rm -f "$log"
failed=$(( $2 + $3 ))
echo "$(( $1 - failed - $4 )) passed, $failed failed, $4 skipped"
[ -n "$total" ] && [ "$failed" -eq 0 ]
