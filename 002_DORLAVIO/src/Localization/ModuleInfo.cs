/*
 * Finds the folder holding the running process's executable through the Win32 GetModuleFileName
 * call, caches it after the first read, and demands path-discovery permission on every read before
 * returning it.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.IO;
using System.Security.Permissions;

namespace DORLAVIO.Localization
{
    static class ModuleInfo
    {
        /// <summary>
        /// Stays null until the first read of ApplicationDirectory fills it.
        /// </summary>
        private static string cachedDirectory = null;
        [DllImport("kernel32.dll", EntryPoint = "GetModuleFileName", CharSet = CharSet.Auto)]
        public static extern int GetModuleFileName(IntPtr hModule, StringBuilder fileName, int size); 
		
        public static string ApplicationDirectory {
            get {
                if (cachedDirectory == null) {
                    StringBuilder fileName = new StringBuilder(260); 
					
                    // IntPtr.Zero asks for the current process's executable; a path longer than
                    // the 260-character buffer comes back truncated.
                    GetModuleFileName(IntPtr.Zero, fileName, fileName.Capacity);
										
                    cachedDirectory = Path.GetDirectoryName(fileName.ToString());
										
                }

                (new FileIOPermission(FileIOPermissionAccess.PathDiscovery, cachedDirectory)).Demand();

                return cachedDirectory;
            }
        }
    }
}
