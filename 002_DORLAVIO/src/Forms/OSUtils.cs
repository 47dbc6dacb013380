/*
 * Detects the operating system family, version, pointer width and processor architecture once, in
 * the static constructor, and exposes the results as read-only static fields. Off Windows it asks
 * libc uname for the kernel name and picks a family from it. On Windows it reads the product type
 * through GetVersionEx and the architecture through GetNativeSystemInfo, then sets the version
 * through InitOSVersion, which prefers ntdll's RtlGetVersion loaded at run time. That order
 * matters because InitOSVersion reads WindowsProductType to tell workstation releases from server
 * releases.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Diagnostics;
using System.Security.Principal;

namespace DORLAVIO.Forms
{
	/// <summary>
	/// Every field is assigned in the static constructor, so the values are fixed for the rest of
	/// the process once any member is first touched.
	/// </summary>
	static class OSUtils
	{
		static OSUtils()
		{
			// SystemDefaultCharSize is 2 on Unicode platforms and 1 on ANSI ones, so this is true
			// only for two-byte characters.
			PlatformIsUnicode = Marshal.SystemDefaultCharSize > 1;
			// Win32S, Win32Windows, Win32NT and WinCE all sit below Unix in PlatformID, so any of
			// them counts as Windows; Unix, Xbox and MacOSX do not.
			IsWindows = (Environment.OSVersion.Platform < PlatformID.Unix);
			// This may be set to true again below if uname reports Darwin.
			IsMacOSX = (Environment.OSVersion.Platform == PlatformID.MacOSX);
			// This is simply the inverse of IsWindows; the runtime itself is not inspected.
			IsMonoCS = !IsWindows;

			if (!IsWindows)
			{
				// The buffer has room for the whole native structure, but it is read back as a
				// null-terminated string, so only the first field, the kernel name, is returned.
				StringBuilder unameBuffer = new StringBuilder(8192);
				uname(unameBuffer);
				var osType = unameBuffer.ToString();

				// Names are matched exactly and with case; any other kernel name falls through to
				// the generic Unix values.
				switch (osType)
				{
					case "Darwin":
						IsMacOSX = true;
						OSType = FriendlyOSType.MacOSX;
						OSVersion = FriendlyOSVersion.MaxOSX;

						// Here Environment.OSVersion carries the Darwin kernel version. For
						// example, major 11 sets IsSnowLeopardOrUp and IsLionOrUp but leaves
						// IsMountainLionOrUp false.
						var version = Environment.OSVersion.Version;

						IsSnowLeopardOrUp = version.Major >= 10;
						IsLionOrUp = version.Major >= 11;
						IsMountainLionOrUp = version.Major >= 12;

					break;

					case "Linux":
						IsLinux = true;
						OSType = FriendlyOSType.Linux;
						OSVersion = FriendlyOSVersion.Linux;

						// The check runs only when ANDROID_ROOT is exactly "/system". IsAndroid is
						// then true only if the first command-line argument ends in .apk, in any
						// case. OSType and OSVersion stay Linux either way.
						if (Environment.GetEnvironmentVariable("ANDROID_ROOT") == "/system")
						{
							IsAndroid = string.Equals(Path.GetExtension(Environment.GetCommandLineArgs()[0]), ".apk",
							                          StringComparison.OrdinalIgnoreCase);
						}
					break;

					case "FreeBSD":
						// Unlike the Darwin and Linux cases, this sets no Is… flag, only the type
						// and version.
						OSType = FriendlyOSType.FreeBSD;
						OSVersion = FriendlyOSVersion.FreeBSD;
					break;

					default:
						OSType = FriendlyOSType.Unix;
						OSVersion = FriendlyOSVersion.Unix;
					break;
				}

				// wow64 process is not supported under unixes
				IsWoW64 = false;

				// IntPtr.Size is the pointer size of this process in bytes, so a 32-bit process on
				// a 64-bit Unix system reports OS32Bits; nothing adjusts it here.
				switch (IntPtr.Size)
				{
					case 2:
						OSBits = OSBits.OS16Bits;
						break;
					case 4:
						OSBits = OSBits.OS32Bits;
						break;
					case 8:
						OSBits = OSBits.OS64Bits;
						break;
					default:
						OSBits = OSBits.Unknown;
						break;
				}
			}
			else
			{
				OSType = FriendlyOSType.Windows;

				// The product type is read first, since InitOSVersion tells workstations from
				// servers by it.
				OSVERSIONINFOEX versionInfo = new OSVERSIONINFOEX();
				// The size field must be filled before the call. If GetVersionEx fails,
				// WindowsProductType keeps its default of 0.
				versionInfo.dwOSVersionInfoSize = (uint)Marshal.SizeOf(versionInfo);
				if (GetVersionEx(ref versionInfo))
					WindowsProductType = (WindowsProductType)versionInfo.wProductType;

				SYSTEM_INFO systemInfo = new SYSTEM_INFO();
				// The native variant reports the machine's architecture even for a 32-bit process
				// under WoW64, so that case still yields AMD64.
				GetNativeSystemInfo(ref systemInfo);
				ProcessorArchitecture = (ProcessorArchitecture)systemInfo.wProcessorArchitecture;

				// The readonly field is passed by ref, which a static constructor is allowed to
				// do; a case InitOSVersion does not match leaves it at Unknown.
				InitOSVersion(ref OSVersion);

				// These rely on the Windows members ascending in release order. For example,
				// Win2003 (13) is at least XP (12), so IsWindowsXPOrUp is true, while Unknown (0)
				// makes all three false.
				IsWindowsXPOrUp = (OSVersion >= FriendlyOSVersion.XP);
				IsVistaOrUp = (OSVersion >= FriendlyOSVersion.Vista);
				IsWin7OrUp = (OSVersion >= FriendlyOSVersion.Win7);

				switch (Marshal.SizeOf(typeof(IntPtr)))
				{
					case 2:
						OSBits = OSBits.OS16Bits;
						break;
					case 4:
						OSBits = OSBits.OS32Bits;
						break;
					case 8:
						OSBits = OSBits.OS64Bits;
						break;
					default:
						OSBits = OSBits.Unknown;
						break;
				}

				// A 32-bit process may run under WoW64 on a 64-bit system; in that case the system
				// is reported as 64 bits.
				bool wow64 = false;
				try
				{
					// Only a 4-byte-pointer process can be under WoW64, so a 64-bit process skips
					// the call and keeps false. A failed call and a missing export both leave
					// false as well.
					if (Marshal.SizeOf(typeof(IntPtr)) == 4 && !IsWow64Process(Process.GetCurrentProcess().Handle, out wow64))
						wow64 = false;
				}
				catch (EntryPointNotFoundException)
				{
					wow64 = false;
				}
				IsWoW64 = wow64;
				// Example: a 32-bit process on 64-bit Windows first gets OS32Bits above, then
				// OS64Bits here because wow64 is true.
				if (IsWoW64)
					OSBits = OSBits.OS64Bits;
			}
		}

		/// <summary>
		/// The current Windows identity is queried on every read and nothing is cached. Only the
		/// built-in Administrators role is tested.
		/// </summary>
		public static bool IsAdminUser
		{
			get
			{
				var id = WindowsIdentity.GetCurrent();
				var principal = new WindowsPrincipal(id);
				return principal.IsInRole(WindowsBuiltInRole.Administrator);
			}
		}

		/// <summary>
		/// The result is written through osVersion only when a case matches, so an unmatched
		/// platform or version keeps the caller's value. It reads WindowsProductType, which must be
		/// set first.
		/// </summary>
		private static void InitOSVersion(ref FriendlyOSVersion osVersion)
		{

			var os = Environment.OSVersion;

            if (IsWindows)
            {
                // RtlGetVersion reports the real kernel version, unlike Environment.OSVersion. If
                // that call fails, Environment.OSVersion is used instead.
                if (!GetOSVersionEx(out os))
                    os = Environment.OSVersion;
            }

			// Platforms other than Win32Windows and Win32NT leave osVersion unchanged.
			switch (os.Platform)
			{
				case PlatformID.Win32Windows:

					// This family is told apart by the minor number alone; any minor other than 0,
					// 10 or 90 leaves osVersion unchanged.
					switch (os.Version.Minor)
					{
						case 0:
							osVersion = FriendlyOSVersion.Win95;
							break;
						case 10:
							osVersion = FriendlyOSVersion.Win98;
							break;
						case 90:
							osVersion = FriendlyOSVersion.WinME;
							break;
					}

					break;

				case PlatformID.Win32NT:

					switch (os.Version.Major)
					{
						// Major 3 maps to NT351 whatever the minor number is.
						case 3:
							osVersion = FriendlyOSVersion.NT351;
							break;

						case 4:
							osVersion = FriendlyOSVersion.NT40;
							break;

						case 5:

							switch (os.Version.Minor)
							{
								case 0:
									osVersion = FriendlyOSVersion.Win2K;
									break;
								case 1:
									osVersion = FriendlyOSVersion.XP;
									break;
								default:

									// Only the workstation product type is XP x64; the rest are
									// Server 2003.
									if (WindowsProductType == WindowsProductType.NTWorkStation)
									{
										/* This 64-bit edition of Windows XP is 
                                        * based on the Windows Server 2003 code base.
                                        * 
                                        * Windows XP Professional x64 - NT 5.2 
                                        * 
                                        * Reference:
                                        * http://msdn.microsoft.com/en-us/library/ms724429%28v=VS.85%29.aspx
                                        * http://en.wikipedia.org/wiki/Microsoft_Windows
                                        */
										osVersion = FriendlyOSVersion.XP;
									}
									else
									{
										// This branch also covers product type 0, left when
										// GetVersionEx failed.
										osVersion = FriendlyOSVersion.Win2003;
									}
									break;
							}

							break;

						case 6:
							switch (os.Version.Minor)
							{
								case 0:
									if (WindowsProductType == WindowsProductType.NTWorkStation)
									{
										osVersion = FriendlyOSVersion.Vista;
									}
									else
									{
										osVersion = FriendlyOSVersion.Win2008;
									}
									break;
								case 1:
									if (WindowsProductType == WindowsProductType.NTWorkStation)
									{
										osVersion = FriendlyOSVersion.Win7;
									}
									else
									{
										osVersion = FriendlyOSVersion.Win2008R2;
									}
									break;
								// Minors 2 and 3 map to the client names whatever the product
								// type.
								case 2:
									osVersion = FriendlyOSVersion.Win8;
									break;
								case 3:
									osVersion = FriendlyOSVersion.Win81;
									break;
								case 4:
									osVersion = FriendlyOSVersion.Win10;
									break;
								// Minor 5 and above under major 6 is treated as a newer release.
								default:
									osVersion = FriendlyOSVersion.WinNewer;
									break;
							}

							break;

						// Major 10 maps to Win10 for every minor number and product type.
						case 10:
							osVersion = FriendlyOSVersion.Win10;
							break;

						// Any other major, including those below 3, is treated as a newer release.
						default:
							osVersion = FriendlyOSVersion.WinNewer;
							break;
					}
                    
					break;
			}
		}

		/// <summary>
		/// Any architecture other than IA64 and AMD64 gives 0, including Unknown and values that
		/// match no member. A 32-bit process under WoW64 still gets 1.
		/// </summary>
		public static int GetCloudDriverOSInfo()
		{
			/**
			 * osInfo=0,1,2   (32bit,64bit,Itanium 64bit)
			 * x32 - 32bit
			 * x64 - 64bit
			 * IA64- Itanium 64bit
			 */

			int res;

			// ProcessorArchitecture is read on Windows only; elsewhere it stays X86 (0), so this
			// method returns 0.
			switch (ProcessorArchitecture)
			{
				case ProcessorArchitecture.IA64:
					res = 2;
					break;

				case ProcessorArchitecture.AMD64:
					res = 1;
					break;

				default:
					res = 0;
					break;
			}

			return res;
		}

        [DllImport(@"kernel32.dll", CallingConvention = CallingConvention.Winapi)]
        public static extern void GetNativeSystemInfo(ref SYSTEM_INFO lpSystemInfo);

        /// <summary>
        /// This is called only from the static constructor, and only in 4-byte-pointer processes.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool IsWow64Process(IntPtr hProcess, out bool wow64Process);

		/// <summary>
		/// OSVersion stays Unknown when nothing matches it. IsAndroid and IsLinux can be true only
		/// on the Linux path, and the Mac OS X release flags only on the Darwin path. IsWoW64 is
		/// false off Windows.
		/// </summary>
		public static readonly FriendlyOSVersion OSVersion;
		public static readonly FriendlyOSType OSType;
		public static readonly bool IsMonoCS;
		public static readonly bool IsWindowsXPOrUp;
		public static readonly bool IsVistaOrUp;
		public static readonly bool IsWin7OrUp;
		public static readonly bool IsWindows;
		public static readonly bool IsLinux;
	    public static readonly bool IsAndroid;
		public static readonly bool IsSnowLeopardOrUp;
		public static readonly bool IsLionOrUp;
        public static readonly bool IsMountainLionOrUp;
		public static readonly bool IsMacOSX;
		public static readonly OSBits OSBits;
		public static readonly bool IsWoW64;
        public static readonly bool PlatformIsUnicode;
		/// <summary>
		/// Read from GetNativeSystemInfo on Windows; elsewhere it stays X86 (0).
		/// </summary>
		public static readonly ProcessorArchitecture ProcessorArchitecture;
		/// <summary>
		/// Read from GetVersionEx on Windows; elsewhere it stays 0, which matches no named member.
		/// </summary>
		public static readonly WindowsProductType WindowsProductType;

        /// <summary>
        /// The field order and sizes must match the native structure the API fills. With no CharSet
        /// given, szCSDVersion is marshalled as 128 ANSI characters.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct OSVERSIONINFOEX
        {
            public uint dwOSVersionInfoSize;
            public uint dwMajorVersion;
            public uint dwMinorVersion;
            public uint dwBuildNumber;
            public uint dwPlatformId;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public String szCSDVersion;
            public ushort wServicePackMajor;
            public ushort wServicePackMinor;
            public ushort wSuiteMask;
            /// <summary>
            /// Cast to WindowsProductType: 1 is a workstation, 2 a domain controller, 3 a server.
            /// </summary>
            public byte wProductType;
            public byte wReserved;
        }

        /// <summary>
        /// This is bound at run time to the address from GetProcAddress. A return value of 0 means
        /// success.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private delegate int RtlGetVersion(out OSVERSIONINFOEX osInfo);

        [DllImport("kernel32", SetLastError = true)]
        static extern bool GetVersionEx(ref OSVERSIONINFOEX osvi);

        [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern IntPtr LoadLibrary(string dllToLoad);

        [DllImport("kernel32.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern IntPtr GetProcAddress(IntPtr hModule, string procedureName);

        [DllImport("kernel32.dll")]
        public static extern bool FreeLibrary(IntPtr hModule);

        /// <summary>
        /// The library is resolved only at the first call, which happens only off Windows.
        /// </summary>
        [DllImport("libc", CharSet = CharSet.Ansi, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        private static extern int uname([MarshalAs(UnmanagedType.LPStr)] StringBuilder buf);

        /// <summary>
        /// It returns true, with osVersion set, only when RtlGetVersion is found and returns 0. In
        /// every other case it returns false with osVersion null.
        /// </summary>
        private static bool GetOSVersionEx(out OperatingSystem osVersion)
        {
            osVersion = null;

            var hntdll = LoadLibrary("ntdll.dll");

            if (hntdll != IntPtr.Zero)
            {
                try
                {
                    var procedureAddress = GetProcAddress(hntdll, "RtlGetVersion");
                    // A zero address from GetProcAddress makes this throw, and the catch below
                    // turns that into false.
                    var pGetVersionEx = Marshal.GetDelegateForFunctionPointer(procedureAddress, typeof(RtlGetVersion)) as RtlGetVersion;
                
                    if (pGetVersionEx != null)
                    {
                        var osInfo = new OSVERSIONINFOEX();
                        osInfo.dwOSVersionInfoSize = (uint)Marshal.SizeOf(osInfo);
                        var error = pGetVersionEx(out osInfo);

                        if (error == 0)
                        {
                            // The result is wrapped in an OperatingSystem, so InitOSVersion can
                            // switch on it the same way as on Environment.OSVersion.
                            osVersion = new OperatingSystem((PlatformID)(int)osInfo.dwPlatformId, new Version((int)osInfo.dwMajorVersion, (int)osInfo.dwMinorVersion, (int)osInfo.dwBuildNumber, osInfo.wReserved));
                            return true;
                        }
                    }

                    return false;
                }
                catch (Exception)
                {
                    return false;
                }
                finally 
                {
                    // This runs on every path once the library was loaded, including after return
                    // true, so it balances the LoadLibrary call.
                    FreeLibrary(hntdll);
                }
            }

            return false;
        }
	}
}
