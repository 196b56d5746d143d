/*
 * Declares the HTCSensorSDK native open and close entry points for sensor classes that derive from
 * this base.
 */
using System;
using System.Runtime.InteropServices;

namespace Sensors
{
    public class HTCSensorBase
    {
        [DllImport("HTCSensorSDK", EntryPoint = "HTCSensorOpen")]
        protected static extern IntPtr HTCSensorOpen(HTCSensor sensor);

        [DllImport("HTCSensorSDK", EntryPoint = "HTCSensorClose")]
        protected static extern void HTCSensorClose(IntPtr handle);
    }
}
