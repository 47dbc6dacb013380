namespace DORLAVIO.Engine
{
    /// <summary>
    /// A control that reloads its skin when SkinEngine tells it the skin has changed
    /// (SkinEngine.NotificationControlSkinChanged).
    /// </summary>
    public interface ISkinControl
    {
        void OnSkinChanged();
    }
}
