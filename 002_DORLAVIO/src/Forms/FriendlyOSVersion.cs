namespace DORLAVIO.Forms
{
    [System.Reflection.Obfuscation]
    public enum FriendlyOSVersion
    {
        /// <summary>
        /// Unknown is the default. Comparisons such as OSVersion &gt;= XP rely on later Windows
        /// releases having higher values, so new members must be appended after their predecessors.
        /// </summary>
        Unknown = 0,
        
        /// <summary>
        /// *nix system
        /// </summary>
        Unix = 1,
        
        /// <summary>
        /// Mac OS X
        /// </summary>
        MaxOSX = 2,
        
        /// <summary>
        /// Linux
        /// </summary>
        Linux = 3,
        
        /// <summary>
        /// FreeBSD
        /// </summary>
        FreeBSD = 4,
        
        /// <summary>
        /// Android
        /// </summary>
        Android = 5,
        
        /// <summary>
        /// Windows 95
        /// </summary>
        Win95 = 6,
        
        /// <summary>
        /// Windows 98
        /// </summary>
        Win98 = 7,
        
        /// <summary>
        /// Windows ME
        /// </summary>
        WinME = 8,
        
        /// <summary>
        /// Windows NT 3.51
        /// </summary>
        NT351 = 9,
        
        /// <summary>
        /// Windows NT 4.0
        /// </summary>
        NT40 = 10,
        
        /// <summary>
        /// Windows 2000
        /// </summary>
        Win2K = 11,
        
        /// <summary>
        /// Windows XP
        /// </summary>
        XP = 12,
        
        /// <summary>
        /// Windows 2003
        /// </summary>
        Win2003 = 13,
        
        /// <summary>
        /// Windows Vista
        /// </summary>
        Vista = 14,
        
        /// <summary>
        /// Windows Server 2008
        /// </summary>
        Win2008 = 15,
        
        /// <summary>
        /// Windows 7
        /// </summary>
        Win7 = 16,
        
        /// <summary>
        /// Windows Server 2008 R2
        /// </summary>
        Win2008R2 = 17,
        
        /// <summary>
        /// Windows 8
        /// </summary>
        Win8 = 18,
        
        /// <summary>
        /// Windows 8.1
        /// </summary>
        Win81 = 19,
        
        /// <summary>
        /// Windows 10
        /// </summary>
        Win10 = 20,
        
        /// <summary>
        /// Higher version of Windows
        /// </summary>
        WinNewer = 21
    }
}
