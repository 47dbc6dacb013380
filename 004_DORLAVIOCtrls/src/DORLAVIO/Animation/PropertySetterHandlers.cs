namespace DORLAVIO.Animation
{
    using System.Drawing;

    /// <summary>
    /// Receives the current value of a DoubleAnimation together with its target.
    /// </summary>
    public delegate void DoublePropertySetterHandler(object target, double value);

    /// <summary>
    /// Receives the current value of a RectangleFAnimation together with its target.
    /// </summary>
    public delegate void RectangleFPropertySetterHandler(object target, RectangleF value);

    /// <summary>
    /// Receives the current frame number of a MovieAnimation together with its target.
    /// </summary>
    public delegate void MoviePropertySetterHandler(object target, int currentFrameNum);
}
