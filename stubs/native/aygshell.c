/* Stand-in for the phone's aygshell.dll: full screen is shown as a line on standard error. */
#include <stdio.h>

#define SHFS_SHOWTASKBAR 0x1
#define SHFS_HIDETASKBAR 0x2
#define SHFS_SHOWSIPBUTTON 0x4
#define SHFS_HIDESIPBUTTON 0x8
#define SHFS_SHOWSTARTICON 0x10
#define SHFS_HIDESTARTICON 0x20

static const char *shown(int state, int show, int hide)
{
	return (state & show) ? "shown" : (state & hide) ? "hidden" : "unchanged";
}

int SHFullScreen(void *hwnd, int state)
{
	fprintf(stderr, "full screen: taskbar %s, SIP button %s, start icon %s\n",
		shown(state, SHFS_SHOWTASKBAR, SHFS_HIDETASKBAR),
		shown(state, SHFS_SHOWSIPBUTTON, SHFS_HIDESIPBUTTON),
		shown(state, SHFS_SHOWSTARTICON, SHFS_HIDESTARTICON));
	return 1;
}
