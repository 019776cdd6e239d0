#!/bin/bash
# Builds everything: the app, the common library, the updater, the stand-ins and the tests.
set -e
source "$(dirname "$0")/env.sh"
cd "$ROOT"
dotnet msbuild FENVIVIA.proj -restore -t:Build -v:m -nologo "$@"
