/* Stand-in for the phone's coredll.dll: the window, display, power and hook calls that GRemote
   makes. What the phone would show is a line on standard error. Strings are UTF-16. */
#include <stdint.h>
#include <stdio.h>

#define DM_DISPLAYORIENTATION 0x00800000

/* The phone's DEVMODEW, up to the fields that a rotation sets. */
struct devmode {
	uint16_t name[32];
	uint16_t spec_version, driver_version, size, driver_extra;
	uint32_t fields;
	uint8_t unused[112];
	uint32_t display_orientation;
};

static void *foreground;
static int taskbar;

static int equals(const uint16_t *s, const char *ascii)
{
	if (!s)
		return 0;
	while (*ascii && *s == (uint16_t)*ascii) {
		s++;
		ascii++;
	}
	return *s == 0 && *ascii == 0;
}

void *GetForegroundWindow(void)
{
	return foreground;
}

int SetForegroundWindow(void *hwnd)
{
	foreground = hwnd;
	return 1;
}

/* The only window the shell has here is its taskbar. */
void *FindWindow(const uint16_t *class_name, const uint16_t *window_name)
{
	return equals(class_name, "HHTaskBar") ? &taskbar : NULL;
}

int ShowWindow(void *hwnd, int show)
{
	if (hwnd != &taskbar)
		return 0;
	fprintf(stderr, "taskbar %s\n", show ? "shown" : "hidden");
	return 1;
}

int SetSystemPowerState(const uint16_t *state, int flags, int options)
{
	fprintf(stderr, "power state 0x%x\n", flags);
	return 0;
}

int ChangeDisplaySettingsEx(const uint16_t *device, struct devmode *mode, void *hwnd, int flags, void *param)
{
	/* DMDO_0, DMDO_90, DMDO_180 and DMDO_270 are 0, 1, 2 and 4. */
	uint32_t dmdo = mode->display_orientation;
	if (mode->fields & DM_DISPLAYORIENTATION)
		fprintf(stderr, "display orientation %u degrees\n", dmdo == 4 ? 270 : dmdo * 90);
	return 0;
}

/* Keys are not hooked here: the hook handle stands for itself. */
void *SetWindowsHookEx(int id, void *proc, void *module, int thread)
{
	return proc;
}

int UnhookWindowsHookEx(void *hook)
{
	return 1;
}

int CallNextHookEx(void *hook, int code, void *wparam, void *lparam)
{
	return 0;
}
