/*
 * Holds a static MemoryStream field that is null until it is assigned.
 */
namespace DORLAVIO.Localization
{

	internal sealed class NullMemoryStream
	{

		// Fields
		internal static System.IO.MemoryStream Value;
	}
}
