#!/usr/bin/env bash
# Builds and runs the tests against the site: starts it (scripts/start.sh) if it does not answer,
# else rebuilds it in place (Mono reloads the site when its bin/ changes).
set -euo pipefail
cd "$(dirname "$0")/.."
mkdir -p logs

if curl -sf -o /dev/null http://127.0.0.1:8080/Challan/ChallansPaymentIntegration.aspx; then
    dotnet build src/TdsWeb.csproj -nologo -v q
else
    bash scripts/start.sh
fi

set +e
dotnet test tests/TdsWeb.Tests 2>&1 | tee logs/test.log
status=${PIPESTATUS[0]}
set -e
sed -nE 's/.*Failed: +([0-9]+), Passed: +([0-9]+).*/tests: \2 passed, \1 failed/p' logs/test.log | tail -n 1
exit "$status"
