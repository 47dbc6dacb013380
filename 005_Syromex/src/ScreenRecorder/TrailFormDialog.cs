namespace Syromex.ScreenRecorder
{
    /// <summary>
    /// What the trial hint window (WAFTrailForm) was closed with, read when it returns OK.
    /// </summary>
    public enum TrailFormDialog
    {
        None = 0,
        Buy,
        Register
    }
}
