/*
 * Registration check results, check timings, and a callback delegate whose message string is
 * marshalled as a wide Unicode pointer for native callers.
 */
using System;
using System.Runtime.InteropServices;

namespace Syromex.CBS
{
    public enum RegCheckResult
    {
        OK,
        Warning,
        Error,
        Quit,
        Refund
    }

    public delegate void RegCheckCallBack(
        RegCheckResult CheckResult,
        [MarshalAs(UnmanagedType.LPWStr)] String Message
    );

    public enum RegCheckType
    {
        CheckOnStart,
        CheckOnRegister, 
        Checkcontinually,
    }
}
