namespace DORLAVIO.Forms
{
    /// <summary>
    /// Windows API constants named by the skin engine.
    /// </summary>
    public static class Win32Constants
    {
        /// <summary>GetWindowLong index of a top-level window's owner.</summary>
        public const int GWL_HWNDPARENT = -8;
    }
}
