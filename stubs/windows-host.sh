#!/usr/bin/env bash
# Stand-in for the Windows host and the CutLog installer: leaves on this Debian machine what
# Windows and the installer leave on a PC, so that Loader.exe and the libraries run under Mono.
#  - Mono's registry (through its own Registry API): Shell Folders, HKLM "Common AppData" = the data
#    root ($CUTLOG_DATA_ROOT, default /var/lib/cutlog/ProgramData) and HKCU "AppData" = the user's
#    $HOME/AppData/Roaming, where nothing is installed; HKLM NDP\v4\Full
#    DWORD "Release" = 528040, or the value given as $1, to try the update path.
#  - <data root>/Fenrobex/CutLog/ with quarotix.fdb (Firebird) and cutlog_config.db (from the
#    schema shipped in Fenrobex.CutLog/Config/cutlog_config.sql).
#  - Firebird 3 (Debian's fbguard) running, SYSDBA's password masterkey (as the DBUser and
#    DBPassword settings in Loader.exe.config and CutLogDBConfig.exe.config hold it), the
#    alias "quarotix" in databases.conf; /usr/lib/libfbembed.so for FirebirdClient's embedded mode.
#  - build/ndp48-x86-x64-allos-enu.exe: the .NET Framework 4.8 installer that CutLogUpdateForm
#    runs; it records Release 528040 in the registry, as the real installer does.
# Paths use backslashes in the code: run the programs with MONO_IOMAP=all.
set -eu
top=$(cd "$(dirname "$0")/.." && pwd)
root=${CUTLOG_DATA_ROOT:-/var/lib/cutlog/ProgramData}
data="$root/Fenrobex/CutLog"
fbconf=/etc/firebird/3.0

setRelease='Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full").SetValue("Release", RELEASE, Microsoft.Win32.RegistryValueKind.DWord);'
csharp -e "${setRelease/RELEASE/${1:-528040}}
Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@\"Software\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders\").SetValue(\"Common AppData\", \"$root\");
Microsoft.Win32.Registry.CurrentUser.CreateSubKey(@\"Software\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders\").SetValue(\"AppData\", \"$HOME/AppData/Roaming\");"

mkdir -p "$top/build"
printf '#!/usr/bin/env bash\n# Stand-in for the .NET Framework 4.8 installer: records the release, as the real one does.\nexec csharp -e %q\n' \
    "${setRelease/RELEASE/528040}" > "$top/build/ndp48-x86-x64-allos-enu.exe"
chmod +x "$top/build/ndp48-x86-x64-allos-enu.exe"

/etc/init.d/firebird3.0 start >/dev/null
for i in $(seq 30); do (exec 3<>/dev/tcp/127.0.0.1/3050) 2>/dev/null && break; sleep 1; done
. "$fbconf/SYSDBA.password"
mkdir -p "$data"
chown firebird:firebird "$data"
[ -f "$data/quarotix.fdb" ] ||
    echo "create database 'localhost:$data/quarotix.fdb';" | isql-fb -q -user SYSDBA -password "$ISC_PASSWORD"
if [ "$ISC_PASSWORD" != masterkey ]; then
    echo "alter user SYSDBA password 'masterkey';" | isql-fb -q -user SYSDBA -password "$ISC_PASSWORD" "localhost:$data/quarotix.fdb"
    sed -i 's/^ISC_PASSWORD=.*/ISC_PASSWORD="masterkey"/' "$fbconf/SYSDBA.password"
fi
[ -f "$data/cutlog_config.db" ] || sqlite3 "$data/cutlog_config.db" < "$top/Fenrobex.CutLog/Config/cutlog_config.sql"
sed -i '/^quarotix = /d' "$fbconf/databases.conf"
echo "quarotix = $data/quarotix.fdb" >> "$fbconf/databases.conf"

ln -sf "$(ldconfig -p | sed -n 's/.*libfbclient.so.2 .*=> //p' | head -n 1)" /usr/lib/libfbembed.so
