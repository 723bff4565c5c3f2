#!/usr/bin/env bash
# Drives the real Setup.exe under Xvfb as a user would, with xdotool, and checks what it leaves on
# disk. Each test starts Setup as a new user, with HOME and TMPDIR in fresh temp folders.
set -u
cd "$(dirname "$0")/.."
dotnet build -nologo -v q >/dev/null || { echo "build failed"; exit 1; }
exe=$PWD/bin/Debug/net48/Setup.exe
root=$(mktemp -d)
# A notepad.exe that records its arguments and working folder, for what the launcher starts.
mkdir "$root/bin"
printf '#!/bin/sh\necho "$* in $PWD" > "$HOME/notepad.log"\n' > "$root/bin/notepad.exe"
chmod +x "$root/bin/notepad.exe"
export DISPLAY=:77 PATH="$PWD/stubs:$root/bin:$HOME/.dotnet/tools:$PATH"
unset APPDATA
Xvfb :77 -screen 0 1024x768x24 2>/dev/null &
trap "kill $!; rm -rf '$root'" EXIT
sleep 1
form="Phoenix App Launcher - Setup"
passed=0 failed=0

# Waits up to 30 seconds for a visible window with exactly that title and keeps its id in $id.
win() {
    for i in $(seq 150); do
        id=$(xdotool search --onlyvisible --name "^$1\$" 2>/dev/null | head -n 1)
        [ -n "$id" ] && sleep 0.5 && return
        sleep 0.2
    done
    return 1
}
# Clicks into the window with that title, at x y or near its corner.
click() { win "$1" && xdotool mousemove --window $id ${2:-5} ${3:-5} click 1 && sleep 0.3; }
type_dest() { click "$form" 100 118 && xdotool key ctrl+a BackSpace type "$1"; }
start() {
    export HOME=$(mktemp -d -p "$root") TMPDIR=$(mktemp -d -p "$root")
    mono "$exe" >"$HOME/setup.log" 2>&1 & pid=$!
    win "$form"
}
# Waits for Setup to end and returns its exit code.
exits() {
    for i in $(seq 150); do kill -0 $pid 2>/dev/null || break; sleep 0.2; done
    wait $pid
}
no_temp() { ! ls -d "$TMPDIR"/phxsetup_* >/dev/null 2>&1; }
installed() {
    for f in src/Launcher.ps1 src/launcher.config.json src/App-Launcher.vbs README.md; do
        cmp -s "$f" "$1/${f#src/}" || return 1
    done
    [ ! -e "$1/Install.ps1" ]
}
is_link() { grep -qx "TargetPath=wscript.exe" "$1" && grep -qF "$2/App-Launcher.vbs" "$1"; }

test_cancel() { start && click "$form" 270 40 && xdotool key Escape && exits; }

test_empty_folder() {
    start && type_dest "" && xdotool key Return && win Setup && no_temp && click OK &&
        win "$form"
}

test_install() {
    local dest="$HOME/Meine Apps"
    start && click "Launcher nach der Installation starten" && type_dest "$dest" &&
        xdotool key Return && click Setup && xdotool key Return && exits && no_temp &&
        installed "$dest" && is_link "$HOME/Desktop/Phoenix App Launcher.lnk" "$dest" &&
        is_link "$HOME/AppData/Roaming/Microsoft/Windows/Start Menu/Programs/Phoenix App Launcher.lnk" "$dest"
}

test_browse() {
    start && click Durchsuchen... && click "Browse For Folder" 100 87 && click OK &&
        click "Startmenue-Verknuepfung anlegen" && click "Desktop-Verknuepfung anlegen" &&
        click "Launcher nach der Installation starten" && click Installieren && win Setup &&
        installed "$HOME/Phoenix App Launcher" && [ -z "$(find "$HOME" -name '*.lnk')" ]
}

# A folder below a plain file can't be made: the error box shows, and Enter tries again.
test_failure() {
    start && touch "$HOME/file" && type_dest "$HOME/file/sub" && xdotool key Return &&
        click OK && click "$form" 100 118 && xdotool key Return && click OK && win "$form" &&
        no_temp
}

test_launch() {
    start && click Installieren && win Setup &&
        for i in $(seq 150); do [ -s "$HOME/notepad.log" ] && break; sleep 0.2; done &&
        [ "$(cat "$HOME/notepad.log")" = "README.md in $HOME/.local/share/Programs/Phoenix App Launcher" ]
}

for t in cancel empty_folder install browse failure launch; do
    if test_$t; then passed=$((passed + 1)); else failed=$((failed + 1)); echo "FAIL: $t"; cat "$HOME/setup.log"; fi
    kill $pid 2>/dev/null; wait $pid 2>/dev/null
done
echo "$passed passed, $failed failed"
[ $failed -eq 0 ]
