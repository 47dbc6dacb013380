namespace DORLAVIO.Animation
{
    /// <summary>
    /// Whether a clock runs. A paused clock stays Active.
    /// </summary>
    public enum ClockState
    {
        Active,
        Stopped
    }
}
