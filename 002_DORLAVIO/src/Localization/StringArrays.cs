/*
 * Allocates a string array of null entries; a negative length throws.
 */
namespace DORLAVIO.Localization
{

	internal sealed class StringArrays
	{

		// Methods
		internal static string[] Create(int length)
		{
			return new string[length];
		}
	}
}
