/*
 * Concatenates two strings; a null operand acts as the empty string.
 */
namespace DORLAVIO.Localization
{

	internal sealed class StringConcat
	{

		// Methods
		internal static string Join(string first, string second)
		{
			return ((first + second));
		}
	}
}
