/*
 * Allocates a zero-filled byte array; a negative length throws OverflowException.
 */
namespace DORLAVIO.Localization
{

	internal sealed class ByteArrays
	{

		// Methods
		internal static byte[] Create(int length)
		{
			return new byte[length];
		}
	}
}
