/*
 * Mirrors the native system-information record filled by OSUtils.GetNativeSystemInfo. Only
 * wProcessorArchitecture is read afterwards.
 */
using System;
using System.Runtime.InteropServices;

namespace DORLAVIO.Forms
{
    [StructLayout(LayoutKind.Sequential)]
    public struct SYSTEM_INFO
    {
        /// <summary>
        /// Fields must keep the native order and widths, since sequential layout marshals them by
        /// position.
        /// </summary>
        public short wProcessorArchitecture;
        public short wReserved;
        public int dwPageSize;
        public IntPtr lpMinimumApplicationAddress;
        public IntPtr lpMaximumApplicationAddress;
        public IntPtr dwActiveProcessorMask;
        public int dwNumberOfProcessors;
        public int dwProcessorType;
        public int dwAllocationGranularity;
        public short wProcessorLevel;
        public short wProcessorRevision;
    }
}
