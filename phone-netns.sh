# Sourced by start.sh and test.sh. It installs what is missing, names the phone's fonts, and
# creates, once, the phone's own network namespace, joined to this one by a veth pair (here
# 10.56.56.1, the phone 10.56.56.2). The phone has no default route, only one for broadcasts over
# the veth, so nothing it sends leaves that link.
missing=""
for p in mono-complete xvfb xserver-xephyr gcc iproute2 matchbox-window-manager fonts-wine; do
	dpkg -s $p >/dev/null 2>&1 || missing="$missing $p"
done
if [ -n "$missing" ]; then
	apt-get update
	DEBIAN_FRONTEND=noninteractive apt-get install -y $missing
fi
# The system's fonts and Wine's, which hold the Tahoma that the forms name.
export FONTCONFIG_FILE="$PWD/fonts.conf"

PHONE_NS=gremote-phone
if ! ip netns exec $PHONE_NS ip link show gr-phone >/dev/null 2>&1; then
	ip netns del $PHONE_NS 2>/dev/null || true
	ip link del gr-pc 2>/dev/null || true
	ip netns add $PHONE_NS
	ip link add gr-pc type veth peer name gr-phone netns $PHONE_NS
	ip addr add 10.56.56.1/24 dev gr-pc
	ip link set gr-pc up
	ip netns exec $PHONE_NS ip addr add 10.56.56.2/24 dev gr-phone
	ip netns exec $PHONE_NS ip link set gr-phone up
	ip netns exec $PHONE_NS ip link set lo up
fi
ip netns exec $PHONE_NS ip route replace 255.255.255.255/32 dev gr-phone

# Runs a command in the phone's namespace on a 240x320 screen of its own (a window on $DISPLAY
# where there is one, else a virtual screen), under a window manager that, like the phone's
# shell, shows one window at a time, full screen.
on_phone_screen() (
	server="Xvfb -screen 0 240x320x24"
	screen=$(mktemp -u)
	[ -z "$DISPLAY" ] || server="Xephyr -screen 240x320 -title GRemote"
	mkfifo "$screen"
	$server -nolisten tcp -displayfd 3 3>"$screen" 2>/dev/null &
	trap "kill $!" EXIT
	read -r display <"$screen"
	rm "$screen"
	DISPLAY=:$display ip netns exec $PHONE_NS bash -c 'matchbox-window-manager -use_titlebar no & exec "$@"' phone "$@"
)
