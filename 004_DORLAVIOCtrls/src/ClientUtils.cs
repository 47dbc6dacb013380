using System;

namespace DORLAVIO.Ctrls
{
    /// <summary>
    /// Checks shared by the controls (own copy of internal Windows Forms helpers).
    /// </summary>
    internal static class ClientUtils
    {
        /// <summary>
        /// True when the enum's integer value lies in [minValue, maxValue].
        /// </summary>
        public static bool IsEnumValid(Enum enumValue, int value, int minValue, int maxValue)
        {
            return value >= minValue && value <= maxValue;
        }

        /// <summary>
        /// Exceptions after which the process state can't be trusted; callers rethrow them. The
        /// list is GControl's.
        /// </summary>
        public static bool IsCriticalException(Exception ex)
        {
            return GControl.IsCriticalException(ex);
        }
    }
}
