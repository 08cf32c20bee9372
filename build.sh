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
# each test assembly in a process of its own, bounded in time, so that one cannot hang or crash the others
for t in $tests; do
  timeout 600 ./netns.sh mono "$runner" "$t" -noshadow -noappdomain -nologo -parallel none 2>&1 | tee -a "$log"
done
# one summary line per test assembly: add them up
set -- $(grep -oE 'Total: *[0-9]+, Errors: *[0-9]+, Failed: *[0-9]+, Skipped: *[0-9]+' "$log" |
  awk -F'[^0-9]+' '{t+=$2; e+=$3; f+=$4; s+=$5; n++} END {print n+0, t+0, e+0, f+0, s+0}')
rm -f "$log"
failed=$(( $3 + $4 ))
echo "$(( $2 - failed - $5 )) passed, $failed failed, $5 skipped"
# an assembly that printed no summary (a crash) fails the run
[ "$1" -gt 0 ] && [ "$1" -eq $(echo $tests | wc -w) ] && [ "$failed" -eq 0 ]
