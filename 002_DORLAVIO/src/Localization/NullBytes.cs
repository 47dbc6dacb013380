/*
 * Holds a static byte array field that is null until it is assigned.
 */
namespace DORLAVIO.Localization
{
	internal sealed class NullBytes
	{
		// Fields
		internal static byte[] Value;
	}
}
