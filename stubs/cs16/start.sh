#!/usr/bin/env bash
# Stand-in for Counter-Strike 1.6. Lays out, in the folder it is given, a game folder shaped like a
# CS 1.6 install (small placeholder files) and starts a process named hl from it: a copy of the
# system's sleep, made now. Prints the process id; stop the game with: kill <pid>
# Files dropped into the folder stay there.
set -eu
dir=${1:?usage: start.sh GAME_FOLDER}
mkdir -p "$dir/cstrike/cl_dlls" "$dir/cstrike/dlls"
for f in hw.dll sw.dll cstrike/cl_dlls/client.dll cstrike/dlls/mp.dll; do
    [ -e "$dir/$f" ] || echo "placeholder for the game's $f" > "$dir/$f"
done
rm -f "$dir/hl"
cp "$(command -v sleep)" "$dir/hl"
cd "$dir"
nohup ./hl infinity >/dev/null 2>&1 &
echo $!
