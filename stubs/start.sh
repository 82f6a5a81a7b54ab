#!/usr/bin/env bash
# Start command of the two programs in the stand-in game install:
#   bash stubs/start.sh updater|launcher [program arguments]
# Builds the solution and the native stand-ins, lays out the game folder under $RUN/game (once),
# copies the built programs into its Mods/RALLEVEL, starts the web stand-in and runs the program
# there under Mono, with HOME=$RUN/home and http_proxy pointing at the web stand-in.
set -e
top=$(cd "$(dirname "$0")/.." && pwd)
RUN=${RUN:-$top/run}
WEB_PORT=${WEB_PORT:-8765}
game=$RUN/game
rallevel=$game/Mods/RALLEVEL
if [ "$SKIP_BUILD" != 1 ]; then
  dotnet build "$top/RALLEVEL.slnx" -nologo -v q >/dev/null
fi
export HOME=$RUN/home MONO_IOMAP=all PATH=$RUN/bin:$PATH http_proxy=http://127.0.0.1:$WEB_PORT
mkdir -p "$RUN/bin" "$HOME/.mono" "$HOME/.config"
[ -f "$RUN/bin/libdorsanor.so" ] || g++ -std=c++17 -O1 -shared -fPIC -o "$RUN/bin/libdorsanor.so" "$top/stubs/dorsanor/dorsanor.cpp" $(pkg-config --cflags --libs libtorrent-rasterbar)
[ -f "$RUN/bin/libkernel32.so" ] || gcc -shared -fPIC -o "$RUN/bin/libkernel32.so" "$top/stubs/kernel32/kernel32.c"
[ -f "$RUN/bin/standin" ] || gcc -o "$RUN/bin/standin" "$top/stubs/game/standin.c"
echo '<configuration><dllmap dll="kernel32.dll" target="'"$RUN/bin/libkernel32.so"'" os="!windows"/></configuration>' > "$HOME/.mono/config"

if [ ! -d "$game" ]; then
  mkdir -p "$game/Bin32" "$game/Bin64" "$game/Support" "$rallevel/bin32" "$rallevel/Actionmapper/dist" \
    "$HOME/My Games/Crysis/Profiles/player" "$HOME/My Games/RALLEVEL/Profiles/player"
  for exe in Bin32/Crysis.exe Bin64/Crysis.exe Bin32/CrysisDedicatedServer.exe Bin64/CrysisDedicatedServer.exe \
      Mods/RALLEVEL/Joystick.exe Mods/RALLEVEL/Actionmapper/dist/Actionmapper.exe; do
    cp "$RUN/bin/standin" "$game/$exe"
  done
  cp "$RUN/bin/standin" "$RUN/bin/dxdiag"
  echo "Patch notes" > "$game/Support/Patch 2.1.txt"
  echo '<Profile Name="player"/>' > "$HOME/My Games/Crysis/Profiles/player/profile.xml"
  echo '<RALLEVEL Version="1.0.0"/>' > "$rallevel/info.xml"
  echo "rallevel 1.0.0" > "$rallevel/bin32/rallevel.dll"
  for level in SA/SA_Canyon ToS/ToS_Harbor TC/TC_Ridge FFA/FFA_Arena TSA/TSA_Desert LMS/LMS_Island; do
    mkdir -p "$rallevel/Game/Levels/Multiplayer/$level"
    echo "$level" > "$rallevel/Game/Levels/Multiplayer/$level/level.pak"
  done
  echo "game data" > "$rallevel/Game/Objects.pak"
fi
for dir in "$top/RALLEVEL.AutoUpdater" "$top/RALLEVEL.Launcher"; do
  cp -u "$dir"/bin/Debug/net48/*.exe "$dir"/bin/Debug/net48/*.dll "$rallevel/"
done
cp -u "$RUN/bin/libdorsanor.so" "$rallevel/"

if [ ! -d "$RUN/web" ]; then
  mkdir -p "$RUN/web/updates.example" "$RUN/web/updates.gamemod.example" "$RUN/web/updates.game-builds.example/build"
  echo '<Updates/>' > "$RUN/web/updates.example/updatelist.xml"
  # The file hash list and the build files the repair downloads, made from the stand-in build.
  (cd "$rallevel" && find . -type f ! -name '*.log' | sed 's#^\./##' | sort | while read -r f; do
    mkdir -p "$RUN/web/updates.game-builds.example/build/$(dirname "$f")"
    cp "$f" "$RUN/web/updates.game-builds.example/build/$f"
    echo "  <File Name=\"${f//\//\\}\" Hash=\"$(md5sum "$f" | cut -c1-32)\"/>"
  done) > "$RUN/files.xml"
  { echo '<FileHashList ProgramVersion="1.0.0">'; cat "$RUN/files.xml"; echo '</FileHashList>'; } > "$RUN/web/updates.gamemod.example/filehashlist.xml"
fi

# The error reports go out with no proxy (Net/HttpRequest), so their host is pointed at this
# machine, where the web stand-in also listens on port 80.
grep -q "reports.example" /etc/hosts || echo "127.0.0.1 reports.example" >> /etc/hosts
if ! (exec 3<>/dev/tcp/127.0.0.1/$WEB_PORT) 2>/dev/null; then
  python3 "$top/stubs/web/server.py" "$RUN/web" "$RUN/posts" $WEB_PORT 80 2>>"$RUN/web.log" &
  sleep 1
fi
if [ -z "$DISPLAY" ]; then
  export DISPLAY=:99
  pgrep -x Xvfb >/dev/null || { Xvfb :99 -screen 0 1280x1024x24 >/dev/null 2>&1 & sleep 1; }
fi

case "$1" in
  updater) exe=RALLEVEL.AutoUpdater.exe ;;
  launcher) exe=RALLEVEL.Launcher.exe ;;
  *) echo "usage: $0 updater|launcher [arguments]" >&2; exit 2 ;;
esac
shift
cd "$rallevel"
exec mono "$exe" "$@"
