/*
 * Allocates an object array of null entries; a negative length throws.
 */
namespace DORLAVIO.Localization
{

	internal sealed class ObjectArrays
	{

		// Methods
		internal static object[] Create(int length)
		{
			return new object[length];
		}
	}
}
