namespace DORLAVIO.Animation
{
    /// <summary>
    /// What an animation leaves on its target when its time is over.
    /// </summary>
    public enum FillBehavior
    {
        /// <summary>The end value stays.</summary>
        HoldEnd,

        /// <summary>The start value is set back.</summary>
        Stop
    }
}
