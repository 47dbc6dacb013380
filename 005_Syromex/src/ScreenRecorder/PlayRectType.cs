namespace DORLAVIO.Core
{
    /// <summary>
    /// How a mirrored device's picture is placed (ReflectDeviceInfoParam.RectType). It is the one
    /// type ReflectDeviceInfoParam takes from DORLAVIO.Core, the namespace its using line names.
    /// No caller names a value yet, so it has none; the default is 0.
    /// </summary>
    public enum PlayRectType
    {
    }
}
