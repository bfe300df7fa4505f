#!/bin/sh
# Stand-in for SIM.vbs, the installation script that TeleXEQ runs on a workstation (sh, in spite
# of its name). The workstation is COMPUTERNAME; its versions line comes from stubs/network.
#   STO_VERSION                       prints the versions line
#   INSTALL_DOWNLOAD FILE SHARE TIME  installs SHARE/Cache/FILE, leaving its log in
#                                     SHARE/Logs/NAME/FILE_TIME/, and prints the versions line
network="$(dirname "$(readlink -f "$0")")/network"
versions=$(awk -v name="$COMPUTERNAME" '$1 == name { $1 = $2 = ""; sub(/^ +/, ""); print }' "$network")
case "$1" in
STO_VERSION)
  echo "$versions"
  ;;
INSTALL_DOWNLOAD)
  file=$2
  share=$(printf '%s' "$3" | tr '\\' /)
  if [ ! -f "$share/Cache/$file" ]; then
    echo "SIM.vbs: $share/Cache/$file not found" >&2
    exit 2
  fi
  logs="$share/Logs/$COMPUTERNAME/${file}_$4"
  mkdir -p "$logs"
  {
    echo "Installing $file ($(wc -c < "$share/Cache/$file") bytes) on $COMPUTERNAME"
    echo "Sage Timberline versions: $versions"
  } | tee "$logs/install.log"
  ;;
*)
  echo "SIM.vbs: unknown command $1" >&2
  exit 1
  ;;
esac
