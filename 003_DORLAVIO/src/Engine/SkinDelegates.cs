namespace DORLAVIO.Engine
{
    /// <summary>
    /// Listener of SkinEngine notifications (RegisterNotification, SkinChanged).
    /// </summary>
    public delegate void SkinNotifyEvent(object Sender, SkinNotifyType ANotifyType);

    /// <summary>
    /// Called by SkinEngine.SendSkinChanged after the caches are rebuilt and before the listeners
    /// are told.
    /// </summary>
    public delegate void BeforeSendChangeEvent(object Sender, object Src, int Param);

    /// <summary>
    /// Called for each skin a SkinReader finds; returning false stops the enumeration.
    /// </summary>
    public delegate bool EnumSkinCallback(string AName, string ADesc, object wParam, object lParam);

    /// <summary>
    /// Called for each skin file of the active skin; returning false stops the enumeration.
    /// </summary>
    public delegate bool EnumSkinFileCallback(string AName, object wParam, object lParam);
}
