/*
 * Enums for Windows releases and OS bitness. In both, Unknown comes first, so a default value of 0
 * reads as Unknown.
 */
using System.Reflection;

namespace Syromex.ScreenRecorder
{
    /// <summary>
    /// This enum is obfuscation 
    /// </summary>
    [Obfuscation(Exclude = false, ApplyToMembers = false)]
    public enum FriendlyOSVersion
    {
        Unknown,     // Unknown

        Win95,
        Win98,
        WinME,

        NT351,
        NT40,

        Win2K,
        XP,
        Win2003,
        Vista,
        Win7,
        Win8,
        Win8_1,
        Win10,
    }

    public enum OSBits
    {
        Unknown,    // Unknown

        OS16Bits,
        OS32Bits,
        OS64Bits,
    }
}
