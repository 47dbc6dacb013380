/*
 * Compares string values with !=; null and empty count as different.
 */
namespace DORLAVIO.Localization
{

	internal sealed class StringInequality
	{

		// Methods
		internal static bool AreDifferent(string first, string second)
		{
			return first != second;
		}
	}
}
