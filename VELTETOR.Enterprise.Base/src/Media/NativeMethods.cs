/*
 * Platform-invoke declarations for the winmm multimedia timer. TimeSetEvent starts a timer that
 * calls a MultimediaTimerCallback and returns the timer's id, and TimeKillEvent stops the timer
 * with that id.
 */
using System.Runtime.InteropServices;

namespace VELTETOR.Enterprise.Media
{
    /// <summary>
    /// The delegate instance passed to TimeSetEvent must stay referenced until TimeKillEvent runs.
    /// Otherwise the garbage collector can free it while native code still calls it.
    /// </summary>
    delegate void MultimediaTimerCallback(uint id, uint msg, ref uint userCtx, uint rsv1, uint rsv2);

    static class NativeMethods
    {
        [DllImport("winmm.dll", EntryPoint = "timeSetEvent", SetLastError = true)]
        internal static extern UInt32 TimeSetEvent(UInt32 msDelay, UInt32 msResolution, MultimediaTimerCallback callback, ref UInt32 userCtx, UInt32 eventType);

        [DllImport("winmm.dll", EntryPoint = "timeKillEvent", SetLastError = true)]
        internal static extern void TimeKillEvent(uint uTimerId);
    }
}
