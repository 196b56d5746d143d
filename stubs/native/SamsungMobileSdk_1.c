/* Stand-in for Samsung's SamsungMobileSdk_1.dll: the accelerometer, tilted through tilt.h. */
#include "tilt.h"

struct smi_vector {
	float x, y, z;
};

/* The acceleration in g; 0 is success. */
int SmiAccelerometerGetVector(struct smi_vector *v)
{
	read_tilt(&v->x, &v->y, &v->z);
	return 0;
}
