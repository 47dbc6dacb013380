/*
 * Small enums with explicit values for folder state, mirror type and icon size.
 */
namespace Syromex.ScreenRecorder
{
    public enum FolderType
    {
        Open = 0,
        Closed = 1
    }

    public enum MirrorType
    {
        MTH264 = 0,
        MTAAC = 1,
    }

    public enum IconSize
    {
        Large = 0,
        Small = 1
    }
}
