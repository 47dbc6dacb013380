namespace DORLAVIO.Localization
{
	/// <summary>
	/// Represents the method that handles a missing string resource.
	/// </summary>
#if !EMBEDDING
	public
#else
	internal
#endif
		delegate void MissingStringEventHandler(MissingStringEventArgs e);
}
