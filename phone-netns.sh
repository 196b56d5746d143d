# Sourced by start.sh and test.sh. It creates, once, the phone's own network namespace, joined to
# this one by a veth pair (here 10.56.56.1, the phone 10.56.56.2). The phone has no default
# route, only one for broadcasts over the veth, so nothing it sends leaves that link.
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

# Runs a command in the phone's namespace on a 240x320 screen of its own, under a window manager
# that, like the phone's shell, shows one window at a time, full screen.
on_phone_screen() {
	ip netns exec $PHONE_NS xvfb-run -a -s "-screen 0 240x320x24" \
		bash -c 'matchbox-window-manager -use_titlebar no & exec "$@"' phone "$@"
}
