namespace DORLAVIO.Threading
{
    /// <summary>
    /// The priority a call is queued with. Every caller uses Normal: calls run in the order they
    /// were queued.
    /// </summary>
    public enum DispatcherPriority
    {
        Normal
    }
}
