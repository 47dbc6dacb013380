/*
 * Returns a byte array's length; a null array throws NullReferenceException.
 */
namespace DORLAVIO.Localization
{

	internal sealed class ByteArrayLength
	{

		// Methods
		internal static int Of(byte[] bytes)
		{
			return bytes.Length;
		}
	}
}
