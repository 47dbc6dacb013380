#!/usr/bin/env bash
# Starts the application under Xvfb (Mono), in English and shown; extra arguments are passed on.
set -e
cd "$(dirname "$0")/005_Syromex/bin/Debug/net48"
export MONO_IOMAP=all
exec xvfb-run -a mono Syromex.ScreenRecorder.exe -L ENG -S true "$@"
