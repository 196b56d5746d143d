/* Stand-in for HTC's HTCSensorSDK.dll: the gravity sensor, tilted through tilt.h. */
#include <stdint.h>
#include "tilt.h"

#define HTC_GSENSOR 1

struct gsensor_data {
	int16_t tilt_x, tilt_y, tilt_z, unknown1;
	int32_t angle_y, angle_x, unknown2;
};

static int sensor;

void *HTCSensorOpen(unsigned int which)
{
	return which == HTC_GSENSOR ? &sensor : NULL;
}

void HTCSensorClose(void *handle)
{
}

/* The tilt in thousandths of g. */
void *HTCSensorGetDataOutput(void *handle, struct gsensor_data *data)
{
	float x, y, z;
	read_tilt(&x, &y, &z);
	data->tilt_x = (int16_t)(x * 1000);
	data->tilt_y = (int16_t)(y * 1000);
	data->tilt_z = (int16_t)(z * 1000);
	data->unknown1 = 0;
	data->angle_x = data->angle_y = data->unknown2 = 0;
	return handle;
}
