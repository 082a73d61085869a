#!/usr/bin/env bash
# Starts the add-in as a user runs it: builds, lays the forms' art at the fixed install paths
# (relative to this folder here), starts the booking stand-in on 127.0.0.1:5080 and the Outlook
# stand-in on $DISPLAY.
set -e
cd "$(dirname "$0")"
dotnet build alvonia.sln -v q -nologo
for target in "C:/Program Files/Weldavex/Dallatec Outlook AddIn/Images" "C:/Program Files/Weldavex/ZalneRia/Images"; do
  mkdir -p "$target" && cp alvonia/Images/Logo.* "$target/"
done
mono stubs/BookingServer/bin/Debug/net48/BookingServer.exe 5080 &
trap "kill $!" EXIT
MONO_IOMAP=all mono stubs/OutlookHost/bin/Debug/net48/OutlookHost.exe
