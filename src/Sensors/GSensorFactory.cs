/*
 * Tries SamsungGSensor and then HTCGSensor, returning the first whose constructor does not throw,
 * or null when both throw.
 */
using System;

namespace Sensors
{
    public static class GSensorFactory
    {
        public static IGSensor CreateGSensor()
        {
            try
            {
                return new SamsungGSensor();
            }
            catch (Exception)
            {
            }
            try
            {
                return new HTCGSensor();
            }
            catch (Exception)
            {
            }
            return null;
        }
    }
}
