/*
 * Looks up shell icons and file type names through SHGetFileInfo and caches the converted bitmaps
 * in static dictionaries, so each key reaches the shell only once. File lookups are keyed by
 * lowercased name, with one dictionary per icon size. Folder images are keyed by a string built
 * from size, folder type and overlay flag. Each native icon handle is copied into a managed Icon
 * and then destroyed, so cached images hold no shell handle.
 */
using System;
using System.Collections.Generic;

using System.Drawing;
using System.Runtime.InteropServices;

namespace Syromex.ScreenRecorder
{
    public static class FilePropertyHelper
    {
        static Dictionary<string, FileProperty> largeDic= new Dictionary<string,FileProperty>();
        static Dictionary<string, FileProperty> smallDic = new Dictionary<string, FileProperty>();

        public static FileProperty GetFileAttributes(string name, IconSize size, bool linkOverlay)
        {
            FileProperty icon = null;
            // Null or empty names share the "Unknown" entry, and lowercasing makes "A.TXT" and
            // "a.txt" one entry.
            name = string.IsNullOrEmpty(name) ? "Unknown" : name;
            name = name.ToLower();

            if (size == IconSize.Large)
            {
                if (!largeDic.ContainsKey(name))
                {
                     // The helper adds its result to the matching dictionary itself, so the
                     // indexer lookup just below finds the key.
                     icon = GetFileIconAndAttribute(name, size, linkOverlay);
                }
                icon = largeDic[name];
            }
            else
            {
                if (!smallDic.ContainsKey(name))
                {
                    icon = GetFileIconAndAttribute(name, size, linkOverlay);
                }
                icon = smallDic[name];
            }
            return icon;
        }

        private static FileProperty GetFileIconAndAttribute(string name, IconSize size, bool linkOverlay)
        {
            FileProperty icon = null;
            FileShell32.SHFILEINFO shfi = new FileShell32.SHFILEINFO();
            // SHGFI_USEFILEATTRIBUTES makes the shell choose the icon and type name from the name
            // and the normal-file attribute without opening the file, so the name need not exist
            // on disk. Adding flags with += equals OR here because each distinct flag is added at
            // most once.
            uint flags = (uint)(FileAPI.SHGFI.SHGFI_ICON |
                FileAPI.SHGFI.SHGFI_USEFILEATTRIBUTES |
                FileAPI.SHGFI.SHGFI_TYPENAME);

            if (linkOverlay)
                flags += (uint)FileAPI.SHGFI.SHGFI_LINKOVERLAY;

            // No flag is added for large icons because the shell's large-icon flag value is zero.
            if (IconSize.Small == size)
                flags += (uint)FileAPI.SHGFI.SHGFI_SMALLICON; // include the small icon flag 
            else
                flags = flags; // include the large icon flag 

            FileShell32.SHGetFileInfo(name, (uint)FileAPI.FILE_ATTRIBUTE.FILE_ATTRIBUTE_NORMAL, ref shfi, (uint)Marshal.SizeOf(shfi), flags);

            // FromHandle does not take ownership of the handle, so a clone is kept and the native
            // icon is destroyed.
            Icon smallIcon = (Icon)System.Drawing.Icon.FromHandle(shfi.hIcon).Clone();
            User32.DestroyIcon(shfi.hIcon); // Cleanup 

            icon = new FileProperty(smallIcon.ToBitmap(), shfi.szTypeName);
            if (size == IconSize.Large)
            {
                largeDic.Add(name, icon);
            }
            else
            {
                smallDic.Add(name, icon);
            }
            return icon;
        }

        static Dictionary<string, Image> folderDic = new Dictionary<string, Image>();

        public static Image GetFolderImage(IconSize size, FolderType folderType, bool linkOverlay)
        {
            Image folder = null;
            // For example, Large, Open and true give the key "LargeOpenTrue".
            string dicKey = size.ToString() + folderType.ToString() + linkOverlay.ToString();
            if (folderDic.ContainsKey(dicKey))
            {
                folder = folderDic[dicKey];
            }
            else
            {
                folder = GetFolderIcon(size, folderType, linkOverlay).ToBitmap(); ;
                folderDic.Add(dicKey, folder);
            }
            return folder;
        }

        private static Icon GetFolderIcon(IconSize size, FolderType folderType, bool linkOverlay)
        {
            uint flags = (uint)(FileAPI.SHGFI.SHGFI_ICON | FileAPI.SHGFI.SHGFI_USEFILEATTRIBUTES);

            if (FolderType.Open == folderType)
                flags += (uint)FileAPI.SHGFI.SHGFI_OPENICON;

            if (IconSize.Small == size)
                flags += (uint)FileAPI.SHGFI.SHGFI_SMALLICON; // include the small icon flag 
            else
                flags = flags; // include the large icon flag 

            if (linkOverlay)
                flags += (uint)FileAPI.SHGFI.SHGFI_LINKOVERLAY;
            FileShell32.SHFILEINFO shfi = new FileShell32.SHFILEINFO();

            // With the directory attribute and USEFILEATTRIBUTES the name is never looked up, so
            // any non-empty string yields the generic folder icon.
            FileShell32.SHGetFileInfo("AnyNonEmptyStringWillDo", (uint)FileAPI.FILE_ATTRIBUTE.FILE_ATTRIBUTE_DIRECTORY, ref shfi, (uint)Marshal.SizeOf(shfi), flags);

            Icon smallIcon = (Icon)System.Drawing.Icon.FromHandle(shfi.hIcon).Clone();
            User32.DestroyIcon(shfi.hIcon); // Cleanup 

            return smallIcon;
        }
    }
}
