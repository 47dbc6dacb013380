namespace DORLAVIO.Forms
{
    /// <summary>
    /// What a window animation does: show, hide or change the window state.
    /// </summary>
    public enum WindowAnimateAction
    {
        Show,
        Hide,
        State
    }

    /// <summary>
    /// Direction of a slide, fly or wipe animation.
    /// </summary>
    public enum WindowAnimateDirection
    {
        None,
        Left,
        Right,
        Top,
        Bottom,
        Horizontal,
        Vertical
    }

    /// <summary>
    /// Kind of window animation (SkinFormAnimator.AnimateWindow). Default means Blend; None shows
    /// or hides the window at once.
    /// </summary>
    public enum WindowAnimateType
    {
        Default,
        None,
        Blend,
        Slide,
        Fly,
        Wipe,
        Box,
        AeroShake,
        Custom
    }
}
