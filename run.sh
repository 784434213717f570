#!/usr/bin/env bash
# ./run.sh test             installs what the machine lacks, builds, and runs the tests under Mono and Xvfb
# ./run.sh start [drawing]  builds and starts the host stand-in with the plug-in loaded (default: the sample drawing)
set -euo pipefail
cd "$(dirname "$0")"
need=()
command -v mono >/dev/null || need+=(mono-devel)
[ -e /usr/lib/libgdiplus.so ] || [ -e /usr/lib/x86_64-linux-gnu/libgdiplus.so.0 ] || [ -e /usr/lib/aarch64-linux-gnu/libgdiplus.so.0 ] || need+=(libgdiplus)
command -v xvfb-run >/dev/null || need+=(xvfb xauth)
command -v gcc >/dev/null || need+=(gcc)
if [ ${#need[@]} -gt 0 ]; then
  apt-get update -qq && DEBIAN_FRONTEND=noninteractive apt-get install -y -qq "${need[@]}" >/dev/null
fi
export MONO_IOMAP=all
case "${1:-test}" in
  test)
    dotnet build -nologo -v q tests/DataExtractionWizard.Tests >&2
    runner=$(ls ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe)
    xvfb-run -a mono "$runner" tests/DataExtractionWizard.Tests/bin/Debug/net48/DataExtractionWizard.Tests.dll -noshadow -parallel none ;;
  start)
    dotnet build -nologo -v q src >&2
    x=(); [ -n "${DISPLAY:-}" ] || x=(xvfb-run -a)
    exec "${x[@]}" mono src/bin/Debug/net48/HostStandIn.exe "${2:-stubs/samples/sample.dwg}" ;;
esac
