namespace DORLAVIO.Ctrls.Rich
{
  /// <summary>
  /// Represents IUnknown COM interface function declarations.
  /// </summary>
  public unsafe struct IUnknownVtbl
  {
    /// <summary>
    /// These three slots open every COM vtable, so their order is fixed.
    /// </summary>
    public ComQueryInterface QueryInterface;
    public ComAddRef AddRef;
    public ComRelease Release;
  }
}
