/*
 * Finds the folder holding the current process's executable through the Win32 GetModuleFileName
 * call, caches it in a static field, and checks path-discovery permission on every read.
 */
using System;
using System.IO;
using System.Text;
using System.Runtime.InteropServices;
using System.Security.Permissions;

namespace A
{
    internal static class SVM
    {
        private static String moduleDirectory;

        [DllImport("kernel32.dll", EntryPoint = "GetModuleFileName", CharSet = CharSet.Auto)]
        public static extern int GetModuleFileName ( IntPtr module , StringBuilder fileName , int size ) ;

        public static String ModuleDirectory
        {
            get
            {
                if ( moduleDirectory == null )
                {
                    var buffer = new StringBuilder ( 260 ) ;
                    // A null module handle makes GetModuleFileName report the executable of the
                    // current process.
                    var length = GetModuleFileName ( IntPtr.Zero , buffer , buffer.Capacity ) ;
                    moduleDirectory = Path.GetDirectoryName ( buffer.ToString ( ) ) ;
                }

                // The demand runs even when the path is cached, so each caller's permission is
                // checked.
                new FileIOPermission ( FileIOPermissionAccess.PathDiscovery , moduleDirectory ).Demand ( );

                return moduleDirectory ;
            }
        }
    }
}
