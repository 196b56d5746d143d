/* Stand-in for the phone's accelerometer: the tilt in g, read as "x y z" from the file that
   GREMOTE_TILT names, again at each call. Without it the phone lies flat, face up. */
#include <stdio.h>
#include <stdlib.h>

static void read_tilt(float *x, float *y, float *z)
{
	const char *path = getenv("GREMOTE_TILT");
	FILE *f = path ? fopen(path, "r") : NULL;
	*x = 0;
	*y = 0;
	*z = -1;
	if (f) {
		if (fscanf(f, "%f %f %f", x, y, z) != 3) {
			*x = 0;
			*y = 0;
			*z = -1;
		}
		fclose(f);
	}
}
