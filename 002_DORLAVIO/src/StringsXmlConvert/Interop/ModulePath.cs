/*
 * Returns the running executable's directory, read once through the Win32 GetModuleFileName call
 * and then cached, and demands path-discovery permission on every read.
 */
namespace StringsXmlConvert.Interop {
	using System;
	using System.IO;
	using System.Runtime.InteropServices;
	using System.Security.Permissions;
	using System.Text;
	internal static class ModulePath {
		private static string directory;
		[DllImport("kernel32.dll", EntryPoint = "GetModuleFileName", CharSet = CharSet.Auto)]
		public static extern int GetModuleFileName(IntPtr module, StringBuilder fileName, int size);
		public static string Directory {
			get {
				if (directory == null) {
					StringBuilder fileName = new StringBuilder(0x104);
					// A null module handle (IntPtr.Zero) makes the call return the path of the
					// current process's executable.
					GetModuleFileName(IntPtr.Zero, fileName, fileName.Capacity);
					directory = Path.GetDirectoryName(fileName.ToString());
				}
				new FileIOPermission(FileIOPermissionAccess.PathDiscovery, directory).Demand();
				return directory;
			}
		}
	}
}
